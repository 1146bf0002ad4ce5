using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Canal de sesión (net.tcp) a un servicio del servidor de aplicaciones: direccion es su dirección base y servicio su nombre
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string direccion, string servicio)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress(new Uri(new Uri(direccion), servicio)));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
