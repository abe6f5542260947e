/*
 * Declares the COM-visible contract for the calls KNmBelravik forwards to the service; arrays are
 * typed object here and cast to object[] by the implementation.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmBelravikBD
{
    [ComVisible(true)]
    [Guid("87CE8C01-553C-456E-A17B-E7EF5B434FBF")]
    public interface IKNmBelravik

    {
        /// <summary>
        /// Must be called first, as it creates the channel that every other member uses.
        /// </summary>
        void Set_Appserver(string server, string service);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
    }
}
