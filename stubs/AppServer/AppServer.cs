// Plain stand-in for the app server behind IKGnGusuaWCF, which is not rebuilt: it logs each call and answers from what the call sends.
namespace AppServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;
    using KGnGusuaBD.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKGnGusuaWCF
    {
        /// <summary>
        /// One line for every call received, so that a test can read what reached the server.
        /// </summary>
        public static readonly List<string> Calls = new List<string>();
        private static readonly Dictionary<string, object> Providers = new Dictionary<string, object>();
        private string user;
        private string company;

        public static ServiceHost Start(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IKGnGusuaWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + port + "/IKGnGusuaWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Console.WriteLine("App server stand-in listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        private static string Show(object value)
        {
            object[] items = value as object[];
            if (items != null)
                return "{" + string.Join(", ", items.Select(Show)) + "}";
            return value is string ? "\"" + value + "\"" : (value == null ? "null" : value.ToString());
        }

        /// <summary>
        /// Logs the call; every operation but ProgramLogin needs a logged-in session.
        /// </summary>
        private void Receive(string operation, params object[] values)
        {
            string line = operation + " " + string.Join(" ", values.Select(Show));
            Console.WriteLine(line);
            lock (Calls) Calls.Add(line);
            if (user == null && operation != "ProgramLogin")
                throw new FaultException(operation + ": la sesión no ha ingresado con ProgramLogin");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Receive("ProgramLogin", (object)pDataIN);
            string login = Convert.ToString(pDataIN[0]);
            if (string.IsNullOrEmpty(login))
            {
                pDataOUT = null;
                pStError = "Usuario no indicado";
                return 1;
            }
            pDataOUT = new object[] { login };
            pStError = "";
            user = login;
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Receive("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (Providers) Providers[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Receive("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object data;
            lock (Providers) Providers.TryGetValue(ProviderName, out data);
            RecsOut = data == null ? 0 : 1;
            return data;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Receive("AS_DataRequest", ProviderName, Data);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Receive("AS_GetProviderNames");
            lock (Providers) return string.Join(",", Providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Receive("AS_GetParams", ProviderName, OwnerData);
            return "Params:" + ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Receive("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Receive("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            OwnerData = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Receive("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Receive("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Receive("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Receive("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)(pStTipUsua + "/" + pStCodUsua + "/" + programa + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Receive("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Receive("AsignaEmpresa", (object)pDataIN);
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Receive("EjecutarSQL", (object)pDataIN);
            pDataOUT = new object[] { pDataIN[0], user, company };
            pStError = "";
            return 0;
        }
    }
}
