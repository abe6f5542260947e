using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the session channel to the application server's service: net.tcp://{server}/{service},
    /// where server is the host and port and service the service's name.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string server, string service)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + server + "/" + service));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
