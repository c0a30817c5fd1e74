using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session channel of contract T to net.tcp://{servidor}/{servicio}, where servidor is
    /// the server as host:port and servicio the service's name.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(String servidor, String servicio)
        {
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None)
                , new EndpointAddress("net.tcp://" + servidor + "/" + servicio)).CreateChannel();
        }
    }//ServiceWrapper
}//KactusDiscovery
