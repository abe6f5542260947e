// Stand-in for the application server, which is another program and is not rebuilt here. It hosts
// the project's own contract IKNmBelravikWCF over net.tcp and answers from what it is sent: a login
// per session, data packets per provider kept in memory, and the other calls sent back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KNmBelravikBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class AppServerService : IKNmBelravikWCF
    {
        // Data packets by provider name, shared by all sessions.
        private static readonly Dictionary<string, List<byte[]>> packets = new Dictionary<string, List<byte[]>>();

        private string user;

        /// <summary>Hosts the service at net.tcp://{server}/{service} and opens it.</summary>
        public static ServiceHost Open(string server, string service)
        {
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IKNmBelravikWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://" + server + "/" + service);
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            var host = Open(args[0], args[1]);
            Console.WriteLine("AppServer listening at " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        private static string Show(object value)
        {
            if (value == null) return "null";
            if (value is byte[]) return "bytes[" + ((byte[])value).Length + "]";
            if (value is object[]) return "[" + string.Join(", ", ((object[])value).Select(Show)) + "]";
            if (value is string) return "\"" + value + "\"";
            return value.ToString();
        }

        // Writes the operation's line and refuses a session that has not logged in.
        private void Log(string operation, params object[] sent)
        {
            Console.WriteLine(operation + " user=" + Show(user) + " " + string.Join(" ", sent.Select(Show)));
            if (user == null) throw new FaultException(operation + ": this session has not logged in");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin user=" + Show(user) + " " + Show(pDataIN));
            pDataOUT = null;
            var name = pDataIN == null || pDataIN.Length == 0 ? null : pDataIN[0] as string;
            if (string.IsNullOrEmpty(name))
            {
                pStError = "Login refused: no user given";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (packets)
            {
                List<byte[]> list;
                if (!packets.TryGetValue(ProviderName, out list)) packets[ProviderName] = list = new List<byte[]>();
                list.Add((byte[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Log("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            lock (packets)
            {
                List<byte[]> list;
                IEnumerable<byte[]> rows = packets.TryGetValue(ProviderName, out list) ? list : new List<byte[]>();
                if (Count > 0) rows = rows.Take(Count);
                RecsOut = rows.Count();
                return rows.SelectMany(r => r).ToArray();
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log("AS_DataRequest", ProviderName, Data);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            lock (packets) return string.Join(",", packets.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            OwnerData = Params;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Log("Procesar", (object)pDataIn);
            pDataOut = pDataIn;
            pStError = "";
            return 0;
        }
    }
}
