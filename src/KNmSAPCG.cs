/*
 * Exposes a WCF service contract to COM clients. Each public method forwards its arguments to the
 * matching operation on the channel held in com and turns service errors into COMException.
 * Set_Appserver must run first because it stores the endpoint and builds the channel. ProgramLogin
 * then sends the login data, which is kept in g_data_in. On some calls, a CommunicationException
 * or TimeoutException makes InicializaServer rebuild the channel from the stored endpoint and
 * replay the stored login, after which the call is repeated once; the other methods raise a
 * COMException instead, and for lost connections and timeouts it carries the fixed Message text.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

using Midas;

namespace SapGateway.ComBridge {

    /// <summary>
    /// AutoDual builds a dual class interface from the public members, and ProgId plus Guid are
    /// what COM clients use to create and identify this class.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("4F382225-09ED-4AB6-BF06-58B924DE5F7C")]
    [ProgId ("KNmSAPCGBD.KNmSAPCG")]
    [ComVisible(true)]
    public class SapAppServerBridge : ISapAppServerBridge, IAppServer, IDisposable {

        /// <summary>
        /// Proxy channel for the service session. It is null until Set_Appserver runs and is
        /// replaced on each reconnect, so a call made before Set_Appserver ends in a COMException
        /// built from a NullReferenceException.
        /// </summary>
        private ServiceReference.ISapBridgeContract com;
        /// <summary>
        /// Login input from the last ProgramLogin call, replayed by InicializaServer after a
        /// reconnect. It stays null until ProgramLogin has been called once.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// g_data_out and g_Txterror receive the output of the replayed login. Only g_Txterror is
        /// read, as the text of the COMException raised when that login fails.
        /// </summary>
        private object g_data_out;
 	    private string g_Txterror;
        /// <summary>
        /// Endpoint values kept by Set_Appserver so InicializaServer can rebuild the channel with
        /// the same arguments.
        /// </summary>
        private string g_server;
        private string g_service;
        
        /// <summary>
        /// A FaultException keeps its message, and a lost connection or timeout triggers a
        /// reconnect and one repeat of the call. Anything else becomes a COMException whose text is
        /// the exception type name joined directly to its message.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) {
  	        try  {
	                object retVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
		        // A null result is returned as DBNull.Value, which reaches COM as a null variant
		        // rather than an empty one.
		        if (retVal == null) {
			        return DBNull.Value;
		        } else {
			        return retVal;
		        }
	        } catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message);
	        } catch (System.ServiceModel.CommunicationException e) {
		        // The repeated call sits inside the catch block, so an exception it throws reaches
		        // the COM caller unconverted, and there is no second retry.
		        InicializaServer();

		        object retVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
		        if (retVal == null) {
			        return DBNull.Value;
		        } else {
			        return retVal;
		        }
	        } catch (System.TimeoutException e) {
		        InicializaServer();

		        object retVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
		        if (retVal == null) {
			        return DBNull.Value;
		        } else {
			        return retVal;
		        }
	        } catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Arguments are normalized before the call: a null CommandText becomes "", a DBNull Params
        /// becomes "", and anything that is not already object[] is wrapped in a one-element array.
        /// For example, Params = 7 is sent as { 7 } and DBNull is sent as { "" }.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData) {
            if (CommandText == null) {
		        CommandText = "";
	        }
            if (Params is DBNull) {
		        Params = "";
	        }
	        object[] varParams;
	        if (Params is object[]) {
		        varParams = ((object[]) Params);
	        } else {
			
		        varParams = new object[1];
		        varParams[0] = Params;
	        }
	
	        try {
                object results = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref varParams, ref OwnerData);
                // Params is reset to "" after the call, so whatever the service writes back
                // through ref varParams is not passed on to the COM caller.
                Params = "";

                return results;
	        } catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message);
	        } catch (System.ServiceModel.CommunicationException e) {
                // Same reconnect-and-repeat path as AS_ApplyUpdates, sending varParams again.
                InicializaServer();
	
                object results = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref varParams, ref OwnerData);
		        Params = "";
		
		        return results;
	        } catch (System.TimeoutException e) {
                InicializaServer();
	
                object results = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref varParams, ref OwnerData);
		        Params = "";

		        return results;
	        } catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
	        }

        }

        /// <summary>
        /// A DBNull Data is sent as { "" }. Any other value is cast to object[] before the try, so
        /// a non-array value fails with InvalidCastException rather than a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data) {

	        object[] varData;
	        if (!(Data is DBNull)) {
		        varData = ((object[])Data);
	        } else {
		        varData = new object[1];
		        varData[0] = "";
	        }

	        try {
                return com.AS_DataRequest(ProviderName, varData);
	        } catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message);
	        } catch (System.ServiceModel.CommunicationException e) {
                // Only a lost connection is retried here. A timeout is reported as a COMException
                // with the type name followed by the fixed Message text.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, varData);
	        } catch (System.TimeoutException e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
	        }
	        catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
	        }
        }

        /// <summary>
        /// Same error mapping as AS_DataRequest: reconnect and repeat only on
        /// CommunicationException, and a timeout is reported with the fixed Message text.
        /// </summary>
        public object AS_GetProviderNames() {
	        try {
                return com.AS_GetProviderNames();
	        } catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message);
	        } catch (System.ServiceModel.CommunicationException e) {
                InicializaServer();
                return com.AS_GetProviderNames();
	        } catch (System.TimeoutException e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
	        } catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
	        }

        }

        /// <summary>
        /// Same error mapping as AS_DataRequest. OwnerData is passed by ref again on the repeated
        /// call.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData) {
	        try {
                return com.AS_GetParams(ProviderName, ref OwnerData);
	        } catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message);
	        } catch (System.ServiceModel.CommunicationException e) {
                InicializaServer();
	
                return com.AS_GetParams(ProviderName, ref OwnerData);
	        } catch (System.TimeoutException e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
	        } catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
	        }

        }

        /// <summary>
        /// Same error mapping as AS_DataRequest, with Row passed through unchanged.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) {
	        try {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
	        } catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message);
	        } catch (System.ServiceModel.CommunicationException e) {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
	        } catch (System.TimeoutException e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
	        } catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
	        }

        }

        /// <summary>
        /// There is no reconnect here. A lost connection surfaces as a COMException with the
        /// exception's own message, and a timeout with the fixed Message text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) {
	        try {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
	        } catch (System.ServiceModel.FaultException e) {
   		        throw new System.Runtime.InteropServices.COMException(e.Message);
	        } catch (System.ServiceModel.CommunicationException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message);
   	        } catch (System.TimeoutException e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
	        } catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
	        }
        }

        /// <summary>
        /// The input is stored in g_data_in before the call, so even a failed attempt becomes the
        /// login that InicializaServer replays. p_data_in must hold an object[], because the cast
        /// inside the try turns any other value into a COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError) {

            try {
                g_data_in = p_data_in;
                object[] xp_data_out;
                int results = com.ProgramLogin((object[])p_data_in, out xp_data_out, out p_txtError);
                p_data_out = xp_data_out;
                return results;
	        } catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message);
	        } catch (System.ServiceModel.CommunicationException e) {
                // Connection failures are not thrown. They return 0 with a boxed 0 in p_data_out
                // and the exception text in p_txtError, and InicializaServer treats that result as
                // a failed login.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0; 
 	        } catch (System.TimeoutException e) {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;   
	        } catch (System.Exception e) {
                // Unlike the other methods, the general case here carries only the exception
                // message, without the type name.
                throw new System.Runtime.InteropServices.COMException(e.Message);
	        }
        }

        /// <summary>
        /// A DBNull input is sent as { "" }, and other values are cast to object[] before the try.
        /// There is no reconnect: faults keep their message, while lost connections and timeouts
        /// are reported with the fixed Message text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT) {

	        object[] varData;
	        if (pDataIN is DBNull) {
		        varData = new object[] { "" };
	        } else {
		        varData = ((object[]) pDataIN);
	        }

	        try {
                object[] xpDataOUT;    
                int results = com.Generic(varData, out xpDataOUT);
                pDataOUT = xpDataOUT;
                return results;
	        } catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message);
	        } catch (System.ServiceModel.CommunicationException e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
 	        } catch (System.TimeoutException e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
	        } catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
	        }
        }

        /// <summary>
        /// Fixed user-facing text that replaces the exception message when a connection loss or
        /// timeout is reported without a retry.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
	
        /// <summary>
        /// Same error mapping as ActualizarSalidas, BuscarPathProgramaArreglo, GenerarRMT and
        /// AsignaEmpresa: no reconnect, and the type name and text are separated by two spaces.
        /// </summary>
        public System.DateTime BuscarFechaServidor() {
	        try {
                return com.BuscarFechaServidor();
	        } catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message);
	        } catch (System.ServiceModel.CommunicationException e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
	        } catch (System.TimeoutException e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
	        } catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
	        }
        }

        public void ActualizarSalidas(string pStCodProg) {
	        try {
                com.ActualizarSalidas(pStCodProg);
	        } catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message);
	        } catch (System.ServiceModel.CommunicationException e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
	        } catch (System.TimeoutException e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
	        } catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
	        }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT) {
	        try {
                object[] xpDataOUT;
                // pArrPrograma must hold an object[], and the service's output array is handed
                // back to COM as pDataOUT.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out xpDataOUT);
                pDataOUT = xpDataOUT;
	        } catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message);
	        } catch (System.ServiceModel.CommunicationException e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
	        } catch (System.TimeoutException e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
	        } catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
	        }
        }

        /// <summary>
        /// pDataIN is cast to object[] inside the try, so any other value comes back as a
        /// COMException.
        /// </summary>
        public int GenerarRMT(object pDataIN) {
	        try {
                return com.GenerarRMT((object[]) pDataIN);
	        } catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message);
	        } catch (System.ServiceModel.CommunicationException e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
	        } catch (System.TimeoutException e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
	        } catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
	        }
        }

        public void AsignaEmpresa(object pDataIN) {
	        try {
                com.AsignaEmpresa((object[]) pDataIN);
	        } catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message);
	        } catch (System.ServiceModel.CommunicationException e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
	        } catch (System.TimeoutException e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
	        } catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
	        }
        }
	
        /// <summary>
        /// Retries after a lost connection or timeout as AS_ApplyUpdates does. The repeated call
        /// casts pDataIN again and writes all three outputs.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError) {

	        try {

                object[] xpDataOut;
                int results = com.EjecutarSQL((object[])pDataIN, out xpDataOut, out pStError);
                pDataOUT = xpDataOut;
                return results;
	        } catch (System.ServiceModel.FaultException e) {
                throw new System.Runtime.InteropServices.COMException(e.Message);
	        } catch (System.ServiceModel.CommunicationException e) {

                InicializaServer();

                object[] xpDataOut;
                int results = com.EjecutarSQL((object[])pDataIN, out xpDataOut, out pStError);
                pDataOUT = xpDataOut;
                return results;
	        } catch (System.TimeoutException e) {

                InicializaServer();

                object[] xpDataOut;
                int results = com.EjecutarSQL((object[])pDataIN, out xpDataOut, out pStError);
                pDataOUT = xpDataOut;
                return results;
	        } catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
	        }

        }

        /// <summary>
        /// The channel is not built here. Callers create the object, then call Set_Appserver and
        /// ProgramLogin before any other method.
        /// </summary>
        public SapAppServerBridge() {

        }

        /// <summary>
        /// Reconnect path for the retrying methods. It builds a new channel from g_server and
        /// g_service, then replays g_data_in through ProgramLogin, which writes g_data_out and
        /// g_Txterror.
        /// </summary>
        private void InicializaServer() {

            Set_Appserver(g_server, g_service);

            // A login result of 1 (refused by the service) or 0 (the login call lost its connection
            // or timed out) is raised as a COM error carrying the error text, so a retry never runs
            // against a channel that is not logged in.
            int login = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            if (login == 1 || login == 0) {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }

        }

        /// <summary>
        /// The endpoint values are stored for reconnects, and each call aborts the current channel
        /// before replacing it.
        /// </summary>
        public void Set_Appserver(string server, string service) {
            g_server = server;
            g_service = service;
            if (com != null) {
                ((System.ServiceModel.IClientChannel)com).Abort();
            }
            // The contract declares SessionMode.Required, so each new channel is a new session,
            // and InicializaServer sends the login again on it.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.ISapBridgeContract>(server, service).Channel;            
        }

        private void OnChannelFaulted(object sender, EventArgs e) {
        }

        /// <summary>
        /// A faulted channel is aborted because Close on a faulted WCF channel throws. Otherwise
        /// Close ends the session normally.
        /// </summary>
        public void Dispose() {
            if (com != null) {
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted) {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                } else {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
            }
        }
    
    }

    /// <summary>
    /// COM interface listing Set_Appserver, ProgramLogin and the operations beyond the AS_ methods,
    /// which come through IAppServer instead.
    /// </summary>
    [Guid("5698A095-710A-4B53-8933-CEE238EAC3F6")]
    [ComVisible(true)]
    public interface ISapAppServerBridge {
        void Set_Appserver(string server, string service);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

}
