// Stand-in for the remote WCF application server that SapAppServerBridge talks to. It implements
// ISapBridgeContract with answers computed from each call's input, logs every call, and keeps a
// login per session. It runs no SQL and reaches no back end.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using SapGateway.ComBridge.ServiceReference;

namespace SapBridgeService {

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class SapBridgeService : ISapBridgeContract {

        private bool loggedIn;
        private readonly List<string> providerNames = new List<string>();

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) {
            Provider("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            OwnerData = Delta;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData) {
            Provider("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return ProviderName + "|" + Text(CommandText) + "|" + Text(Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data) {
            Provider("AS_DataRequest", ProviderName, (object)Data);
            return Text(Data);
        }

        public object AS_GetProviderNames() {
            Call("AS_GetProviderNames");
            return string.Join(",", providerNames);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData) {
            Provider("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) {
            Provider("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            OwnerData = RequestType;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) {
            Provider("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            OwnerData = CommandText;
        }

        /// <summary>
        /// Refuses a login without user and password with 1; an accepted login returns the number
        /// of login items (two or more), as 0 is the bridge's own code for a lost login call.
        /// </summary>
        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError) {
            Log("ProgramLogin", (object)pDataIN);
            loggedIn = pDataIN != null && pDataIN.Length >= 2
                && !string.IsNullOrEmpty(pDataIN[0] as string) && !string.IsNullOrEmpty(pDataIN[1] as string);
            if (!loggedIn) {
                pDataOUT = null;
                pStError = "Login rejected: user and password are required";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT) {
            Call("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor() {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg) {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT) {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(Text(p) + "|" + pStParams + "|" + pStTipUsua + "|" + pStCodUsua)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN) {
            Call("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN) {
            Call("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError) {
            Call("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        /// <summary>Logs a provider call, refuses it before login and records its provider name.</summary>
        private void Provider(string operation, string providerName, params object[] args) {
            Call(operation, new object[] { providerName }.Concat(args).ToArray());
            if (!providerNames.Contains(providerName)) {
                providerNames.Add(providerName);
            }
        }

        /// <summary>Logs a call and refuses it while this session has not logged in.</summary>
        private void Call(string operation, params object[] args) {
            Log(operation, args);
            if (!loggedIn) {
                throw new FaultException(operation + " refused: the session has not logged in");
            }
        }

        private static void Log(string operation, params object[] args) {
            Console.WriteLine(operation + "(" + string.Join(", ", args.Select(Text)) + ")");
        }

        /// <summary>Renders a value: arrays as their items, byte[] packets as hex.</summary>
        private static string Text(object value) {
            if (value is byte[] bytes) {
                return BitConverter.ToString(bytes);
            }
            if (value is object[] items) {
                return "[" + string.Join(",", items.Select(Text)) + "]";
            }
            return value == null ? "null" : value.ToString();
        }

        /// <summary>Opens a host of this service at net.tcp://{server}/{service}.</summary>
        public static ServiceHost Open(string server, string service) {
            var host = new ServiceHost(typeof(SapBridgeService));
            host.AddServiceEndpoint(typeof(ISapBridgeContract), new NetTcpBinding(SecurityMode.None), "net.tcp://" + server + "/" + service);
            host.Open();
            return host;
        }

        public static void Main(string[] args) {
            var host = Open(args[0], args[1]);
            Console.WriteLine("SapBridgeService listening on net.tcp://" + args[0] + "/" + args[1]);
            // Without a console (started in the background) it runs until it is stopped.
            if (Console.ReadLine() == null) {
                Thread.Sleep(Timeout.Infinite);
            }
            host.Close();
        }
    }

}
