// Stand-in for the Kactus application server: hosts the service KPeParamWCF (contract
// KPeParamBD.ServiceReference.IKPeParamWCF) at <base address>KPeParamWCF over net.tcp until
// Enter is pressed or the input ends. Usage: KPeParamServer.exe net.tcp://localhost:8523/
using System;
using System.ServiceModel;
using KPeParamBD.ServiceReference;

namespace KPeParamServer
{
    public static class Program
    {
        public static ServiceHost Iniciar(string direccion)
        {
            var host = new ServiceHost(typeof(ServidorKPeParam), new Uri(direccion));
            host.AddServiceEndpoint(typeof(IKPeParamWCF), new NetTcpBinding(SecurityMode.Transport), "KPeParamWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            var host = Iniciar(args[0]);
            Console.WriteLine("KPeParamWCF en " + args[0] + "KPeParamWCF; Enter para terminar");
            Console.ReadLine();
            host.Close();
        }
    }
}
