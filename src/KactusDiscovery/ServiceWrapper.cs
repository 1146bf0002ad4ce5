using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Canal de sesión (net.tcp) al servicio valueB del servidor de aplicaciones en la dirección base valueA
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress(new Uri(new Uri(valueA), valueB)));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
