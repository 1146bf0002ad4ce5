// Stand-in for the Kactus application server's service: one instance per session, each answer
// computed from what it is sent (see README).
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KPeParamBD.ServiceReference;

namespace KPeParamServer
{
    // Mono passes a FaultException's message to the client only with IncludeExceptionDetailInFaults;
    // without a synchronization context the calls don't wait on a test runner's threads.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true, UseSynchronizationContext = false)]
    public class ServidorKPeParam : IKPeParamWCF
    {
        private string usuario;
        private object empresa;
        private readonly Dictionary<string, object[]> parametros = new Dictionary<string, object[]>();

        private void ValidaSesion()
        {
            if (usuario == null)
                throw new FaultException("not logged in");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            if (pDataIN == null || pDataIN.Length == 0 || "".Equals(pDataIN[0]))
            {
                pStError = "user required";
                return 1;
            }
            usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { usuario, DateTime.Now };
            pStError = "";
            return 0;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidaSesion();
            parametros[ProviderName] = Params;
            RecsOut = Params.Length;
            return ProviderName + ": " + CommandText + "(" + string.Join(",", Params) + ")";
        }

        public object AS_GetProviderNames()
        {
            ValidaSesion();
            return string.Join(",", parametros.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidaSesion();
            object[] valores;
            if (!parametros.TryGetValue(ProviderName, out valores))
                throw new FaultException("unknown provider " + ProviderName);
            return string.Join(",", valores);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidaSesion();
            ErrorCount = "".Equals(Delta) ? 1 : 0;
            return ErrorCount == 1 ? "empty delta" : null;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidaSesion();
            return string.Join(",", Data);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidaSesion();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidaSesion();
            Params = CommandText + "(" + Params + ")";
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidaSesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            ValidaSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidaSesion();
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("program code required");
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidaSesion();
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidaSesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidaSesion();
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidaSesion();
            pDataOUT = new object[0];
            if ("".Equals(pDataIN[0]))
            {
                pStError = "SQL required";
                return 1;
            }
            pDataOUT = new object[] { pDataIN[0], empresa };
            pStError = "";
            return 0;
        }
    }
}
