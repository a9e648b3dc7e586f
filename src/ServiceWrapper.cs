using System.ServiceModel;

namespace KactusDiscovery {

    /// <summary>
    /// Opens a session channel of contract T to the service at net.tcp://{server}/{service}.
    /// The binding runs without security, as Mono's WCF does for net.tcp.
    /// </summary>
    public class ServiceWrapper<T> {

        private readonly ChannelFactory<T> factory;

        public ServiceWrapper(string server, string service) {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + server + "/" + service));
        }

        public T Channel {
            get { return factory.CreateChannel(); }
        }
    }

}
