/*
 * Exposes a COM object that forwards each call to a sessionful WCF service and turns service
 * failures into COMException. Set_Appserver must run first: it stores the endpoint names and
 * builds the channel in com that every other member uses, and ProgramLogin then logs in and keeps
 * its input. When a call fails because the connection was lost, several members call
 * InicializaServer, which rebuilds the channel from the stored names and repeats the stored login,
 * then send the call again. The others raise the failure, or, in ProgramLogin and Procesar, return
 * it as a status code with the message.
 */
using System;
using System.Runtime.InteropServices;
using KNmBelravikBD.ServiceReference;
using System.ServiceModel;
using KactusDiscovery;

namespace KNmBelravikBD
{
    /// <summary>
    /// COM clients register and find the class by this fixed ProgId and GUID, so changing either
    /// breaks existing registrations. AutoDual also exposes the class's public members through a
    /// generated class interface. The AS_ members implement Midas.IAppServer, and the rest
    /// implement IKNmBelravik.
    /// </summary>
    [ProgId("KNmBelravikBD.KNmBelravik")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("19BFACDC-92A4-4FBA-93D9-8444B3379E6A")]
    public class KNmBelravik : IKNmBelravik, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Session channel created by Set_Appserver. It is replaced on each reconnect, the previous
        /// one being aborted, and Dispose closes the current one.
        /// </summary>
        private KNmBelravikBD.ServiceReference.IKNmBelravikWCF com;
        /// <summary>
        /// Appended after the exception's type name to most errors raised for timeouts, and for
        /// lost connections that are not retried.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Last input given to ProgramLogin. InicializaServer sends it again to restore the session
        /// after a reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// This and g_Txterror only receive the outputs of the login repeated by InicializaServer.
        /// g_Txterror is the text raised when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;


        /// <summary>
        /// Endpoint names from the last Set_Appserver, reused by InicializaServer to build a fresh
        /// channel. They stay null until Set_Appserver runs.
        /// </summary>
        private string g_server;
        private string g_service;


        /// <summary>
        /// Leaves com null. Until Set_Appserver runs, each forwarded service call fails with a
        /// NullReferenceException, which the general catch turns into a COMException.
        /// </summary>
        public KNmBelravik()
        {

        }

        /// <summary>
        /// Returns the service result, with null mapped to DBNull.Value for the COM caller. A lost
        /// connection leads to one reconnect and one re-send. A timeout leads to a reconnect but no
        /// re-send.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so it must be caught first.
            // Errors reported by the service itself then raise their message without a reconnect.
            try
            {
                object camposret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref  OwnerData);
                if (camposret == null) return DBNull.Value;
                else return camposret;


            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                //attempt in case the connection was lost
                InicializaServer();
                // The retry runs outside the try, so a second failure leaves the method as its own
                // exception rather than through these catches. A failed re-login has already
                // raised a COMException from InicializaServer.
                object camposret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref  OwnerData);


                if (camposret == null) return DBNull.Value;
                else return camposret;
            }
            catch (TimeoutException ex)
            {
                // The server may already have applied the updates, so they are not sent again on
                // the new channel: the timeout is reported.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a null channel, is raised with the exception's type
                // name run straight into its message, with no separator.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Turns the COM arguments into the array the contract needs, fetches the records, and then
        /// resets Params to an empty string. The caller therefore never sees values the service
        /// returns through the array.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            // A DBNull Params becomes an empty string, which the else branch then wraps as the
            // one-element array {""}.
            if (Params is DBNull)
                Params = "";

            object[] Param;

            // An object[] is passed as it is. Any other value, for example 5, is wrapped as {5},
            // because the contract takes object[].
            if (Params is object[] && !(Params is DBNull))
            {
                Param = (object[])Params;
            }
            else
            {
                Param = new object[1];
                Param[0] = Params;
            }

            try
            {
                var camposret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref  Param, ref OwnerData);
                Params = "";
                return camposret;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                //attempt in case the connection was lost
                InicializaServer();
                var camposret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref  Param, ref OwnerData);
                Params = "";
                return camposret;
            }
            catch (TimeoutException ex)
            {
                //attempt in case the connection has timed out
                InicializaServer();
                // Fetching is run again after a timeout as well, unlike in AS_ApplyUpdates and
                // EjecutarSQL, where a timeout is only reported.
                var camposret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref  Param, ref OwnerData);
                Params = "";
                return camposret;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards Data as object[], with DBNull sent as the one-element array {""}.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] info;

            // This cast runs before the try, so a Data that is neither DBNull nor object[] raises
            // InvalidCastException directly. A null Data passes through as a null array.
            if (!(Data is DBNull))
            {
                info = (object[])Data;
            }
            else
            {
                info = new object[1];
                info[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, info);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                //attempt in case the connection was lost
                InicializaServer();
                return com.AS_DataRequest(ProviderName, info);

            }
            catch (TimeoutException ex)
            {
                // A timeout is raised with the inactivity text and, unlike a lost connection, does
                // not rebuild the channel.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Returns the service's provider names. A lost connection gets one reconnect and one
        /// retry.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                //attempt in case the connection was lost
                InicializaServer();
                return com.AS_GetProviderNames();

            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// OwnerData is passed by reference, so any value the service writes back reaches the COM
        /// caller, also on the retried call.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                //attempt in case the connection was lost
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is forwarded as a plain object, without the array conversion that AS_DataRequest
        /// applies.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref  OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                //attempt in case the connection was lost
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref  OwnerData);

            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The only AS_ member that never reconnects. A lost connection is raised with its own
        /// message rather than the inactivity text, so the command is never sent twice.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel and logs in again with the last login data. A login result of 1 is
        /// treated as failure and raised with the login's error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_server, g_service);
            // The login writes its outputs into g_data_out and g_Txterror. ProgramLogin returns 1
            // instead of throwing on connection errors, so a re-login that cannot reach the server
            // also ends here as a COMException carrying that connection message.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Can be called again to switch endpoints. The names are stored before the channel is
        /// built, so InicializaServer reconnects to the endpoint given last.
        /// </summary>
        public void Set_Appserver(string server, string service)
        {
            g_server = server;
            g_service = service;

            // A new channel is created on each call, and the previous one is aborted.
            if (com != null) ((IClientChannel)com).Abort();
            // The contract requires a session, so this new channel starts a new server session.
            // That is why InicializaServer repeats the login after calling this.
            com = new ServiceWrapper<IKNmBelravikWCF>(server, service).Channel;

        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Logs in over the current channel and returns the service's status, where
        /// InicializaServer treats 1 as failure. The input is stored before the call, even if the
        /// call then fails, so a later reconnect repeats this login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] pDataOut;
                // p_data_in must be an object[]. Any other value fails this cast inside the try
                // and is raised as a COMException.
                int response = com.ProgramLogin((object[])p_data_in, out pDataOut, out p_txtError);
                p_data_out = pDataOut;
                return response;

            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Connection failures during login are not raised. They return 1, a failed login,
                // with the message and a placeholder output of 0.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;

            }
            catch (TimeoutException ex)
            {
                // A timeout gives the same failed-login result as a lost connection.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                // Unlike most members, this general catch raises only the message, without the
                // type name.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the service status and output array without ever reconnecting. A lost connection
        /// and a timeout are both raised as the type name followed by the inactivity text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pdata;


            // As in AS_DataRequest, the cast below runs before the try. Input that is neither
            // DBNull nor object[] raises InvalidCastException unconverted, and DBNull is sent as
            // {""}.
            if (pDataIN is DBNull)
            {
                pdata = new object[1];
                pdata[0] = "";
            }
            else
            {
                pdata = (object[])pDataIN;
            }

            try
            {
                object[] pDataOut;
                int response = com.Generic(pdata, out pDataOut);
                pDataOUT = pDataOut;
                return response;

            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);


            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);


            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time with no reconnect. From this member on, non-fault
        /// errors join the type name and the text with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();

            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);


            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);


            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// Sends the program code and expects no result. A lost connection or timeout is reported,
        /// not retried.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);

            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);


            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);


            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// pArrPrograma must be an object[]. The array the service returns is handed back through
        /// pDataOUT, typed object for COM.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDataOut;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOut);
                pDataOUT = pDataOut;

            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);


            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);


            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's result unchanged. The input cast runs inside the try, so non-array
        /// input becomes a COMException naming InvalidCastException.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);


            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);


            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the company data with no result and no reconnect. Every failure reaches the caller
        /// as a COMException.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Runs the request on the service and returns its status, output array and error text. A
        /// lost connection reconnects and runs it once more. A timeout reconnects without running
        /// it again.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataOut;
                int response = com.EjecutarSQL((object[])pDataIN, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return response;

            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                //attempt in case the connection was lost
                InicializaServer();
                object[] pDataOut;
                // This cast cannot fail here: had the first one failed, the general catch would
                // have handled it before any connection error could occur.
                int response = com.EjecutarSQL((object[])pDataIN, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return response;
            }
            catch (TimeoutException ex)
            {
                // The server may already have run the statement, so it is not run again on the new
                // channel: the timeout is reported.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /// <summary>
        /// Returns the service status with no reconnect. A result of 0 may come from the service or
        /// from a caught connection failure, and in the latter case pStError holds the connection
        /// message.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] pDataOutWSDL;
                int response = com.Procesar((object[])pDataIn, out pDataOutWSDL, out pStError);
                pDataOut = pDataOutWSDL;
                return response;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Connection failures return 0 with the message in pStError instead of raising a
                // COM error.
                pDataOut=0;
                pStError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                pDataOut = 0;
                pStError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Releases the current channel. A faulted WCF channel throws on Close, so it is aborted
        /// instead, and a channel in any other state is closed gracefully.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
