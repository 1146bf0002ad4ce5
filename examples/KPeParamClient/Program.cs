// Does the part of a Delphi client that reaches the application server through COM: creates
// KPeParam, connects, logs in, prints the server's date and the records of one provider.
// Usage: KPeParamClient.exe <base address> <service name> <user> [command text]
using System;
using KPeParamBD;

namespace KPeParamClient
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var kpeParam = new KPeParam();
            kpeParam.Set_Appserver(args[0], args[1]);
            object dataOut;
            string txtError;
            // A result of 1 means the login was refused, and txtError then holds the reason.
            if (kpeParam.ProgramLogin(new object[] { args[2] }, out dataOut, out txtError) == 1)
            {
                Console.WriteLine(txtError);
                return 1;
            }
            Console.WriteLine("Fecha del servidor: " + kpeParam.BuscarFechaServidor());

            int recsOut;
            // DBNull means no parameters: AS_GetRecords sends it as {""}, and a null command text
            // as an empty string.
            object parametros = DBNull.Value;
            object ownerData = null;
            object registros = kpeParam.AS_GetRecords("Proveedor", -1, out recsOut, 0, args.Length > 3 ? args[3] : null, ref parametros, ref ownerData);
            Console.WriteLine("Registros: " + registros);
            kpeParam.Dispose();
            return 0;
        }
    }
}
