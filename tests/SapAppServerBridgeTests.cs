using System.Runtime.InteropServices;
using Xunit;

namespace SapGateway.ComBridge.Tests {

    public class SapAppServerBridgeTests {

        [Fact]
        public void CallBeforeSetAppserverRaisesComError() {
            var bridge = new SapAppServerBridge();
            Assert.Throws<COMException>(() => bridge.AS_GetProviderNames());
        }
    }

}
