using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace SapGateway.ComBridge.Tests {

    /// <summary>
    /// Drives SapAppServerBridge as a COM client would, against the stand-in service hosted in
    /// this process on a free loopback port.
    /// </summary>
    public class SapAppServerBridgeTests : IDisposable {

        /// <summary>
        /// Expected ending of the COMException message when a call that does not reconnect finds
        /// its session gone.
        /// </summary>
        private const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private readonly string server;
        private ServiceHost host;
        private readonly SapAppServerBridge bridge = new SapAppServerBridge();
        private readonly StringWriter serviceLog = new StringWriter();
        private readonly TextWriter console = Console.Out;

        public SapAppServerBridgeTests() {
            // Port 0 makes the system choose a free port; the listener is stopped at once so the
            // service can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            server = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The service logs through Console.WriteLine in this process, so redirecting before
            // Open captures every call it logs.
            Console.SetOut(serviceLog);
            host = SapBridgeService.SapBridgeService.Open(server, "KNmSAPCGWCF");
            bridge.Set_Appserver(server, "KNmSAPCGWCF");
        }

        public void Dispose() {
            // The console is restored first so output from later tests does not go to this
            // instance's writer.
            Console.SetOut(console);
            host.Abort();
        }

        private int Login(string password) {
            object dataOut;
            string error;
            // A two-item login; an empty password makes the service return 1. The reconnect tests
            // rely on the bridge sending these same items again when it logs in after a lost
            // session.
            return bridge.ProgramLogin(new object[] { "jdoe", password }, out dataOut, out error);
        }

        /// <summary>Drops every open session, as a restarted server does, on the same address.</summary>
        private void RestartHost() {
            // Abort ends the sessions at once, and the new host creates per-session service
            // instances whose login flag starts false.
            host.Abort();
            host = SapBridgeService.SapBridgeService.Open(server, "KNmSAPCGWCF");
        }

        [Fact]
        public void CallBeforeSetAppserverRaisesComError() {
            // This bridge never had Set_Appserver called on it.
            Assert.Throws<COMException>(() => new SapAppServerBridge().AS_GetProviderNames());
        }

        [Fact]
        public void LoginReturnsServiceDataAndRejectsEmptyPassword() {
            object dataOut;
            string error;
            // An accepted login returns its item count (3) and echoes the items back with an empty
            // error.
            Assert.Equal(3, bridge.ProgramLogin(new object[] { "jdoe", "secret", "01" }, out dataOut, out error));
            Assert.Equal(new object[] { "jdoe", "secret", "01" }, (object[])dataOut);
            Assert.Equal("", error);

            Assert.Equal(1, bridge.ProgramLogin(new object[] { "jdoe", "" }, out dataOut, out error));
            Assert.Contains("Login rejected", error);
        }

        [Fact]
        public void GetRecordsSendsEveryParamAndClearsThem() {
            Login("secret");
            object param = new object[] { "A", "B", "C" };
            object ownerData = "owner";
            int recsOut;
            // The expected value is traced as ProviderName, CommandText and the rendered params,
            // joined by pipes. recsOut is the params count (3), and the bridge hands Params back
            // as an empty string.
            Assert.Equal("Customers|SELECT|[A,B,C]", bridge.AS_GetRecords("Customers", -1, out recsOut, 0, "SELECT", ref param, ref ownerData));
            Assert.Equal(3, recsOut);
            Assert.Equal("", param);
        }

        [Fact]
        public void ApplyUpdatesTurnsNullResultIntoDBNull() {
            Login("secret");
            object ownerData = "owner";
            int errorCount;
            Assert.Same(DBNull.Value, bridge.AS_ApplyUpdates("Customers", new byte[] { 1, 2, 3 }, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            Assert.Equal(new byte[] { 1, 2, 3 }, ownerData);
        }

        [Fact]
        public void OtherProviderCallsBringBackWhatTheServiceComputed() {
            Login("secret");
            Assert.Equal("[x,2,z]", bridge.AS_DataRequest("Orders", new object[] { "x", 2, "z" }));
            object ownerData = "o";
            Assert.Equal(new byte[] { 9, 8 }, bridge.AS_RowRequest("Rows", new byte[] { 9, 8 }, 3, ref ownerData));
            Assert.Equal(3, ownerData);
            ownerData = "params-owner";
            Assert.Equal("params-owner", bridge.AS_GetParams("Params", ref ownerData));
            object param = "P";
            bridge.AS_Execute("Exec", "UPDATE VBAK", ref param, ref ownerData);
            Assert.Equal("UPDATE VBAK", ownerData);
            // Provider names are recorded in order of first use within this session. Customers is
            // absent because this test has its own host and session.
            Assert.Equal("Orders,Rows,Params,Exec", bridge.AS_GetProviderNames());
        }

        [Fact]
        public void ServiceCallsBringBackWhatTheServiceComputed() {
            Login("secret");
            object output;
            string error;
            Assert.Equal(2, bridge.Generic(new object[] { "g1", "g2" }, out output));
            Assert.Equal(new object[] { "g1", "g2" }, (object[])output);
            // The service runs in this process, so its clock matches the test's clock within the
            // window.
            Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            bridge.BuscarPathProgramaArreglo(new object[] { "PRG01", "PRG02" }, "p=1", "ADM", "jdoe", out output);
            // Each program item is joined with the params, the user type and the user code by
            // pipes.
            Assert.Equal(new object[] { "PRG01|p=1|ADM|jdoe", "PRG02|p=1|ADM|jdoe" }, (object[])output);
            Assert.Equal(3, bridge.GenerarRMT(new object[] { "r1", "r2", "r3" }));
            Assert.Equal(2, bridge.EjecutarSQL(new object[] { "SELECT 1", "p1" }, out output, out error));
            Assert.Equal(new object[] { "SELECT 1", "p1" }, (object[])output);
            Assert.Equal("", error);
            bridge.ActualizarSalidas("PRG01");
            bridge.AsignaEmpresa(new object[] { "0100", "Company" });
            // These calls return nothing, so the only evidence they reached the service is its
            // captured log line.
            Assert.Contains("ActualizarSalidas(PRG01)", serviceLog.ToString());
            Assert.Contains("AsignaEmpresa([0100,Company])", serviceLog.ToString());
        }

        [Fact]
        public void LostConnectionIsRebuiltAndLoggedInAgainBeforeTheRetry() {
            Login("secret");
            RestartHost();
            object param = new object[] { "A" };
            object ownerData = null;
            int recsOut;
            // The restart wiped the login. The same result shows the bridge reconnected, logged in
            // again and retried the call.
            Assert.Equal("Customers|SELECT|[A]", bridge.AS_GetRecords("Customers", -1, out recsOut, 0, "SELECT", ref param, ref ownerData));

            RestartHost();
            object output;
            string error;
            // A second restart checks that EjecutarSQL recovers in the same way, returning the
            // count of 1 item.
            Assert.Equal(1, bridge.EjecutarSQL(new object[] { "SELECT 1" }, out output, out error));
        }

        [Fact]
        public void FaultsAndLostConnectionsBecomeComErrors() {
            // With no login yet, the service's FaultException reaches the COM client as a
            // COMException that keeps the fault text.
            var fault = Assert.Throws<COMException>(() => bridge.AS_GetProviderNames());
            Assert.Contains("has not logged in", fault.Message);

            Login("secret");
            RestartHost();
            // Unlike AS_GetRecords, this call does not recover after the restart and fails with
            // the inactivity message.
            Assert.EndsWith(Inactivity, Assert.Throws<COMException>(() => bridge.BuscarFechaServidor()).Message);

            bridge.Set_Appserver(server, "KNmSAPCGWCF");
            Login("secret");
            RestartHost();
            object param = "P";
            object ownerData = null;
            // AS_Execute also fails after the restart instead of retrying.
            Assert.Throws<COMException>(() => bridge.AS_Execute("Exec", "UPDATE VBAK", ref param, ref ownerData));
        }

        [Fact]
        public void ReconnectWithRejectedLoginRaisesTheLoginError() {
            Login("");
            RestartHost();
            object param = "v";
            object ownerData = null;
            int recsOut;
            var error = Assert.Throws<COMException>(() => bridge.AS_GetRecords("Customers", -1, out recsOut, 0, "SELECT", ref param, ref ownerData));
            // The reconnect sends the rejected login again, so the caller sees the login error
            // rather than the not-logged-in fault.
            Assert.Contains("Login rejected", error.Message);
        }

        [Fact]
        public void DisposeClosesTheChannel() {
            Login("secret");
            bridge.Dispose();
            Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
        }

        [Fact]
        public void EmptyInputsAreSentAsOneEmptyItem() {
            Login("secret");
            object param = DBNull.Value;
            object ownerData = null;
            int recsOut;
            // A DBNull Params value arrives as one empty item, rendered [] with recsOut 1. The
            // null CommandText arrives empty, not as the service's "null" text.
            Assert.Equal("Customers||[]", bridge.AS_GetRecords("Customers", -1, out recsOut, 0, null, ref param, ref ownerData));
            Assert.Equal(1, recsOut);
            param = "v";
            // A scalar Params value is sent as a one-item array.
            Assert.Equal("Customers|SELECT|[v]", bridge.AS_GetRecords("Customers", -1, out recsOut, 0, "SELECT", ref param, ref ownerData));
            Assert.Equal(1, recsOut);

            object output;
            Assert.Equal(1, bridge.Generic(DBNull.Value, out output));
            // DBNull input to Generic likewise becomes one empty string, so the echoed count is 1.
            Assert.Equal(new object[] { "" }, (object[])output);
            Assert.Equal("[]", bridge.AS_DataRequest("Orders", DBNull.Value));
        }
    }

}
