using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KPeParamBD.Tests
{
    /// <summary>
    /// Cada prueba aloja el servidor sustituto en el proceso, en un puerto libre de loopback
    /// </summary>
    public class KPeParamTests : IDisposable
    {
        /// <summary>
        /// Fixed for the life of the instance, so the restart test can reopen the host at the same
        /// address.
        /// </summary>
        private readonly string direccion = DireccionLibre();
        /// <summary>
        /// Not readonly because the restart test replaces it; Dispose closes whichever host is
        /// current.
        /// </summary>
        private ServiceHost host;

        public KPeParamTests()
        {
            host = KPeParamServer.Program.Iniciar(direccion);
        }

        public void Dispose()
        {
            host.Close();
        }

        private static string DireccionLibre()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int puerto = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "net.tcp://localhost:" + puerto + "/";
        }

        /// <summary>
        /// Returns a client already logged in as "maria"; the server keeps only the first element
        /// and echoes it as the first element of dataOut, and the caller owns and disposes the
        /// client.
        /// </summary>
        private KPeParam Conectado()
        {
            var kpeParam = new KPeParam();
            kpeParam.Set_Appserver(direccion, "KPeParamWCF");
            object dataOut;
            string error;
            Assert.Equal(0, kpeParam.ProgramLogin(new object[] { "maria", "clave" }, out dataOut, out error));
            Assert.Equal("maria", ((object[])dataOut)[0]);
            return kpeParam;
        }

        /// <summary>
        /// A second login on a connected client with an empty user still fails with 1 and "user
        /// required", since the server checks the input before touching the session.
        /// </summary>
        [Fact]
        public void ProgramLogin_ConectaYValidaUsuario()
        {
            using (var kpeParam = Conectado())
            {
                object dataOut;
                string error;
                Assert.Equal(1, kpeParam.ProgramLogin(new object[] { "" }, out dataOut, out error));
                Assert.Equal("user required", error);
            }
        }

        /// <summary>
        /// The array {1,"a"} reaches the server as is (2 records), the single value 5 arrives as a
        /// one-element array, and DBNull arrives as one element that joins to nothing, so RecsOut
        /// is 1; the null CommandText concatenates to "p: ()", and Params reads back as "" after
        /// each call.
        /// </summary>
        [Fact]
        public void AS_GetRecords_AceptaArregloValorSueltoYDBNull()
        {
            using (var kpeParam = Conectado())
            {
                int recsOut;
                object ownerData = null;
                object parametros = new object[] { 1, "a" };
                Assert.Equal("p: sel(1,a)", kpeParam.AS_GetRecords("p", -1, out recsOut, 0, "sel", ref parametros, ref ownerData));
                Assert.Equal(2, recsOut);
                Assert.Equal("", parametros);
                parametros = 5;
                Assert.Equal("p: sel(5)", kpeParam.AS_GetRecords("p", -1, out recsOut, 0, "sel", ref parametros, ref ownerData));
                parametros = DBNull.Value;
                Assert.Equal("p: ()", kpeParam.AS_GetRecords("p", -1, out recsOut, 0, null, ref parametros, ref ownerData));
                Assert.Equal(1, recsOut);
                Assert.Equal("", parametros);
            }
        }

        /// <summary>
        /// The server returns null for a non-empty delta, which the client hands back as
        /// DBNull.Value.
        /// </summary>
        [Fact]
        public void AS_ApplyUpdates_NullEsDBNullYDeltaVacioDaError()
        {
            using (var kpeParam = Conectado())
            {
                int errores;
                object ownerData = null;
                Assert.Equal(DBNull.Value, kpeParam.AS_ApplyUpdates("p", "delta", 0, out errores, ref ownerData));
                Assert.Equal(0, errores);
                Assert.Equal("empty delta", kpeParam.AS_ApplyUpdates("p", "", 0, out errores, ref ownerData));
                Assert.Equal(1, errores);
            }
        }

        /// <summary>
        /// DBNull joins to "", the same one-element form that Generic shows below.
        /// </summary>
        [Fact]
        public void AS_DataRequest_AceptaDBNull()
        {
            using (var kpeParam = Conectado())
            {
                Assert.Equal("a,b", kpeParam.AS_DataRequest("p", new object[] { "a", "b" }));
                Assert.Equal("", kpeParam.AS_DataRequest("p", DBNull.Value));
            }
        }

        /// <summary>
        /// Provider names come only from the keys AS_GetRecords stored in this session.
        /// </summary>
        [Fact]
        public void AS_GetProviderNames_DeLosProveedoresLeidos()
        {
            using (var kpeParam = Conectado())
            {
                int recsOut;
                object ownerData = null;
                object parametros = 1;
                kpeParam.AS_GetRecords("p1", -1, out recsOut, 0, "", ref parametros, ref ownerData);
                parametros = 2;
                kpeParam.AS_GetRecords("p2", -1, out recsOut, 0, "", ref parametros, ref ownerData);
                Assert.Equal("p1,p2", kpeParam.AS_GetProviderNames());
            }
        }

        /// <summary>
        /// AS_GetParams joins the array stored by the earlier AS_GetRecords for the same provider.
        /// </summary>
        [Fact]
        public void AS_GetParams_DelProveedorLeido()
        {
            using (var kpeParam = Conectado())
            {
                int recsOut;
                object ownerData = null;
                object parametros = new object[] { 1, 2 };
                kpeParam.AS_GetRecords("p1", -1, out recsOut, 0, "", ref parametros, ref ownerData);
                Assert.Equal("1,2", kpeParam.AS_GetParams("p1", ref ownerData));
            }
        }

        [Fact]
        public void AS_RowRequest()
        {
            using (var kpeParam = Conectado())
            {
                object ownerData = null;
                Assert.Equal("fila", kpeParam.AS_RowRequest("p", "fila", 0, ref ownerData));
            }
        }

        /// <summary>
        /// The server writes CommandText + "(" + Params + ")" into the ref argument, so "1" comes
        /// back as "cmd(1)".
        /// </summary>
        [Fact]
        public void AS_Execute()
        {
            using (var kpeParam = Conectado())
            {
                object ownerData = null;
                object parametros = "1";
                kpeParam.AS_Execute("p", "cmd", ref parametros, ref ownerData);
                Assert.Equal("cmd(1)", parametros);
            }
        }

        /// <summary>
        /// Generic returns the array length and echoes the array; DBNull becomes {""}, length 1.
        /// </summary>
        [Fact]
        public void Generic_AceptaDBNull()
        {
            using (var kpeParam = Conectado())
            {
                object dataOut;
                Assert.Equal(2, kpeParam.Generic(new object[] { "a", "b" }, out dataOut));
                Assert.Equal(new object[] { "a", "b" }, dataOut);
                Assert.Equal(1, kpeParam.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "" }, dataOut);
            }
        }

        /// <summary>
        /// Server and test share the process clock, so a one-second margin on each side covers the
        /// call.
        /// </summary>
        [Fact]
        public void BuscarFechaServidor()
        {
            using (var kpeParam = Conectado())
            {
                var antes = DateTime.Now.AddSeconds(-1);
                Assert.InRange(kpeParam.BuscarFechaServidor(), antes, DateTime.Now.AddSeconds(1));
            }
        }

        /// <summary>
        /// The FaultException text "program code required" becomes the COMException message.
        /// </summary>
        [Fact]
        public void ActualizarSalidas_ExigeCodigo()
        {
            using (var kpeParam = Conectado())
            {
                kpeParam.ActualizarSalidas("NOMINA");
                Assert.Equal("program code required", Assert.Throws<COMException>(() => kpeParam.ActualizarSalidas("")).Message);
            }
        }

        /// <summary>
        /// The server appends ".exe" to each element, keeping order.
        /// </summary>
        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            using (var kpeParam = Conectado())
            {
                object dataOut;
                kpeParam.BuscarPathProgramaArreglo(new object[] { "a", "b" }, "", "U", "maria", out dataOut);
                Assert.Equal(new object[] { "a.exe", "b.exe" }, dataOut);
            }
        }

        [Fact]
        public void GenerarRMT()
        {
            using (var kpeParam = Conectado())
            {
                Assert.Equal(3, kpeParam.GenerarRMT(new object[] { 1, 2, 3 }));
            }
        }

        /// <summary>
        /// The first element is echoed on success; an empty text returns 1 with "SQL required".
        /// </summary>
        [Fact]
        public void EjecutarSQL_ExigeTextoSQL()
        {
            using (var kpeParam = Conectado())
            {
                object dataOut;
                string error;
                Assert.Equal(0, kpeParam.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
                Assert.Equal("select 1", ((object[])dataOut)[0]);
                Assert.Equal(1, kpeParam.EjecutarSQL(new object[] { "" }, out dataOut, out error));
                Assert.Equal("SQL required", error);
            }
        }

        /// <summary>
        /// AsignaEmpresa stores the company in the per-session server instance, and EjecutarSQL
        /// returns it beside the SQL, which shows that both calls reached the same session.
        /// </summary>
        [Fact]
        public void AsignaEmpresa_SeVeEnEjecutarSQL()
        {
            using (var kpeParam = Conectado())
            {
                object dataOut;
                string error;
                kpeParam.AsignaEmpresa(new object[] { "EMP1" });
                kpeParam.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error);
                Assert.Equal(new object[] { "select 1", "EMP1" }, dataOut);
            }
        }

        /// <summary>
        /// After Dispose the client's calls fail with COMException instead of reaching the server.
        /// </summary>
        [Fact]
        public void Dispose_CierraElCanal()
        {
            var kpeParam = Conectado();
            kpeParam.Dispose();
            Assert.Throws<COMException>(() => kpeParam.BuscarFechaServidor());
        }

        /// <summary>
        /// sinLogin never calls ProgramLogin, so its session has no user; "nada" was never read
        /// through AS_GetRecords, so it is unknown.
        /// </summary>
        [Fact]
        public void FallasDelServidor_LleganComoCOMException()
        {
            using (var sinLogin = new KPeParam())
            using (var kpeParam = Conectado())
            {
                sinLogin.Set_Appserver(direccion, "KPeParamWCF");
                Assert.Equal("not logged in", Assert.Throws<COMException>(() => sinLogin.BuscarFechaServidor()).Message);
                object ownerData = null;
                Assert.Equal("unknown provider nada", Assert.Throws<COMException>(() => kpeParam.AS_GetParams("nada", ref ownerData)).Message);
            }
        }

        /// <summary>
        /// After the restart the new server instances have no user, so the success of AS_GetRecords
        /// ("x" joined with the empty command as "p: (x)") shows that this client reopened the
        /// channel and logged in again, while BuscarFechaServidor fails with the timeout message.
        /// </summary>
        [Fact]
        public void TrasReiniciarElServidor_AS_GetRecordsReconecta_y_BuscarFechaServidorNo()
        {
            var registros = Conectado();
            var fecha = Conectado();
            host.Close();
            host = KPeParamServer.Program.Iniciar(direccion);
            int recsOut;
            object parametros = "x";
            object ownerData = null;
            Assert.Equal("p: (x)", registros.AS_GetRecords("p", -1, out recsOut, 0, "", ref parametros, ref ownerData));
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => fecha.BuscarFechaServidor()).Message);
        }
    }
}
