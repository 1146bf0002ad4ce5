using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KPeParamBD;
using Xunit;

namespace KPeParamBD.Tests
{
    /// <summary>
    /// Servidor sustituto alojado en el proceso, en un puerto libre de loopback
    /// </summary>
    public class ServidorFixture : IDisposable
    {
        public readonly string Direccion = DireccionLibre();
        public readonly ServiceHost Host;

        public ServidorFixture()
        {
            Host = KPeParamServer.Program.Iniciar(Direccion);
        }

        public static string DireccionLibre()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int puerto = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "net.tcp://localhost:" + puerto + "/";
        }

        public void Dispose()
        {
            Host.Close();
        }
    }

    public class KPeParamTests : IClassFixture<ServidorFixture>
    {
        private readonly string direccion;

        public KPeParamTests(ServidorFixture servidor)
        {
            direccion = servidor.Direccion;
        }

        [Fact]
        public void ProgramLogin_ConectaYValidaUsuario()
        {
            var kpeParam = new KPeParam();
            kpeParam.Set_Appserver(direccion, "KPeParamWCF");
            object dataOut;
            string error;

            Assert.Equal(0, kpeParam.ProgramLogin(new object[] { "maria", "clave" }, out dataOut, out error));
            Assert.Equal("maria", ((object[])dataOut)[0]);
            Assert.Equal(1, kpeParam.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("user required", error);
            kpeParam.Dispose();
        }
    }
}
