/*
 * Exposes a WCF service to COM clients. Each call casts VARIANT arguments to the object[] shapes
 * the service contract expects, forwards them over the channel in com, and turns most failures
 * into COMException. Set_Appserver must run first to build that channel, and ProgramLogin saves
 * its input so InicializaServer can rebuild the channel and log in again. AS_ApplyUpdates,
 * AS_GetRecords and EjecutarSQL reconnect and retry once after a dropped connection or a timeout;
 * AS_DataRequest, AS_GetProviderNames, AS_GetParams and AS_RowRequest do so only after a dropped
 * connection; the rest just report the failure. Dispose closes or aborts the channel depending on
 * its state.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KPeParamBD
{
    /// <summary>
    /// COM clients create the class through its ProgId and GUID. AutoDual also exposes every public
    /// member, Dispose included, on a generated class interface, so changing the public members
    /// changes the interface layout COM clients bind to.
    /// </summary>
    [ComVisible(true)]
    [Guid("63D4B603-9B6F-457B-9EC9-48743A52B0CC")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KPeParamBD.KPeParam")]
    public class KPeParam : IKPeParam, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Appended to the exception type name when a timeout or dropped connection is reported
        /// instead of retried, e.g. "System.TimeoutException" followed by this text.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Leaves com null, so a forwarding call made before Set_Appserver raises a
        /// NullReferenceException, which the catch-all handlers report as a COMException.
        /// </summary>
        public KPeParam()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the endpoint saved by the last Set_Appserver and replays the
        /// last ProgramLogin input on it. It therefore only works after both have run once, and
        /// every retry path relies on it.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_direccion, g_servicio);

            // Only a return of 1 counts as a failed login and stops the retry with the service's
            // error text. A dropped connection or timeout inside ProgramLogin returns 0, so it
            // does not stop here.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// The WCF channel that every call goes through. It is null until Set_Appserver, and each
        /// Set_Appserver or InicializaServer call replaces it.
        /// </summary>
        private KPeParamBD.ServiceReference.IKPeParamWCF com;
        /// <summary>
        /// Last login input and output, kept so InicializaServer can log in again with the same
        /// data.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint arguments from the last Set_Appserver, reused when reconnecting.
        /// </summary>
        private string g_direccion;
        private string g_servicio;

        #region IAppServer Members

        public object AS_ApplyUpdates([MarshalAs(UnmanagedType.BStr)] string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                var resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM caller receives a VT_NULL variant
                // rather than an empty one.
                if (resultado == null)
                    return DBNull.Value;
                else
                    return resultado;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // first. Otherwise a fault reported by the service would trigger a reconnect and a
                // second attempt.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Reconnect, then retry once. The retry sits outside the try, so a second failure
                // reaches the COM caller without being converted to COMException.
                InicializaServer();
                var resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultado == null)
                    return DBNull.Value;
                else
                    return resultado;
            }
            catch (TimeoutException ex)
            {
                // TimeoutException does not derive from CommunicationException, so timeouts need a
                // handler of their own to get the same retry.
                InicializaServer();
                var resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultado == null)
                    return DBNull.Value;
                else
                    return resultado;
            }
            catch (Exception ex)
            {
                // Any other failure is reported as the full type name followed directly by the
                // message, with no separator.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords([MarshalAs(UnmanagedType.BStr)] string ProviderName,
            int Count,
            out int RecsOut,
            int Options,
            [MarshalAs(UnmanagedType.BStr)] string CommandText,
            ref object Params,
            ref object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            // DBNull becomes an empty string, which the next step wraps as a one-element array.
            if (Params is DBNull)
                Params = "";
            object[] values;
            // The service takes object[]. An array passes through unchanged and any other value is
            // wrapped: Params = 5 gives values = { 5 }, and DBNull gives { "" }.
            if (Params is object[])
            {
                values = (object[])Params;
            }
            else
            {
                values = new object[1];
                values[0] = Params;
            }


            try
            {
                var resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref values, ref OwnerData);

                // Whatever the service writes back through ref values is not handed on. On success
                // the caller's Params is reset to an empty string.
                Params = "";
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Same single reconnect-and-retry as the timeout handler below, reusing values and
                // CommandText exactly as prepared above.
                InicializaServer();
                var resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref values, ref OwnerData);

                Params = "";

                return resultado;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                var resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref values, ref OwnerData);

                Params = "";

                return resultado;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest([MarshalAs(UnmanagedType.BStr)] string ProviderName, object Data)
        {
            // Data must be DBNull, which becomes { "" }, or an object[]. The cast runs before the
            // try, so any other type escapes as InvalidCastException rather than COMException.
            object[] values = null;
            if (!(Data is DBNull))
            {
                values = (object[])Data;
            }
            else
            {
                values = new object[] { "" };
            }
            try
            {
                return com.AS_DataRequest(ProviderName, values);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // A dropped connection is retried once after reconnecting. Unlike AS_ApplyUpdates,
                // a timeout here is not retried but reported with the inactivity text.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, values);
            }
            catch (TimeoutException ex)
            {
                // The type name runs straight into Message, e.g. "System.TimeoutException"
                // immediately followed by the inactivity text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same error policy as AS_DataRequest: retry once on a dropped connection, and report a
        /// timeout with the inactivity text.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData goes to the service by ref, and its returned value replaces the caller's.
        /// Error handling matches AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams([MarshalAs(UnmanagedType.BStr)] string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row and RequestType are forwarded exactly as received, with no array conversion.
        /// </summary>
        public object AS_RowRequest([MarshalAs(UnmanagedType.BStr)] string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The only AS_ member that never reconnects: both a dropped connection and a timeout
        /// become COMException. Params and OwnerData come back by ref from the service.
        /// </summary>
        public void AS_Execute([MarshalAs(UnmanagedType.BStr)] string ProviderName, [MarshalAs(UnmanagedType.BStr)] string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Reports the WCF message itself, without a reconnect.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion
        #region IKPeParam Members
        /// <summary>
        /// COnecta al programa
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the call, so InicializaServer replays this input later even if this
                // call fails.
                g_data_in = p_data_in;

                object[] data_out;
                // p_data_in must be an object[]. Any other type fails the cast, and the last
                // handler reports only the exception message.
                int reg = com.ProgramLogin((object[])p_data_in, out data_out, out p_txtError);

                p_data_out = data_out;
                return reg;

            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // A dropped connection or timeout is not thrown. The method returns 0, sets
                // p_data_out to the boxed integer 0 and puts the WCF message in p_txtError.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataIN_r;

            // DBNull input becomes { "" }. Anything else must already be an object[]; the cast
            // runs before the try, so a wrong type escapes as InvalidCastException.
            if (pDataIN is DBNull)
            {
                pDataIN_r = new object[] { "" };
            }
            else
            {
                pDataIN_r = (object[])pDataIN;
            }

            try
            {
                object[] pDataOUT_r;
                int r = com.Generic(pDataIN_r, out pDataOUT_r);
                pDataOUT = pDataOUT_r;
                return r;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Neither a dropped connection nor a timeout is retried here. Both report the type
                // name followed directly by the inactivity text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Like ActualizarSalidas, BuscarPathProgramaArreglo, GenerarRMT and AsignaEmpresa, this
        /// never reconnects. Failures put two spaces between the type name and the text, e.g.
        /// "System.TimeoutException  " followed by the inactivity Message.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDataOUT_r;
                // The cast to object[] is inside the try, so a wrong pArrPrograma type is reported
                // as a COMException naming InvalidCastException.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUT_r);
                // The service's output array reaches the COM caller as a VARIANT holding an array
                // of variants.
                pDataOUT = pDataOUT_r;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Returns the service's int result unchanged. pDataIN must be an object[], and a
                // wrong type is reported as COMException.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Nothing comes back from the service. A pDataIN that is not an object[] is
                // reported as COMException.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after a dropped connection or timeout, like AS_ApplyUpdates.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataOUT_r;
                // pStError is whatever the service returns; after a retry, it comes from the
                // second call.
                int r = com.EjecutarSQL((object[])pDataIN, out pDataOUT_r, out pStError);
                pDataOUT = pDataOUT_r;
                return r;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {

                // The reconnect and the repeated cast and call run outside the try, so a second
                // failure reaches the COM caller without conversion to COMException.
                InicializaServer();
                object[] pDataOUT_r;
                int r = com.EjecutarSQL((object[])pDataIN, out pDataOUT_r, out pStError);
                pDataOUT = pDataOUT_r;
                return r;
            }
            catch (TimeoutException ex)
            {

                InicializaServer();
                object[] pDataOUT_r;
                int r = com.EjecutarSQL((object[])pDataIN, out pDataOUT_r, out pStError);
                pDataOUT = pDataOUT_r;
                return r;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion
        #region MÉTODOS FUNCIONALES
        /// <summary>
        /// Must run before any other call. It saves the address and service for InicializaServer
        /// and builds a new channel through ServiceWrapper, replacing any channel already held in
        /// com.
        /// </summary>
        public void Set_Appserver(string direccion, string servicio)
        {
            g_direccion = direccion;
            g_servicio = servicio;
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKPeParamWCF>(direccion, servicio).Channel;
        }
        #endregion

        #region Funciones privadas
        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        #endregion

        /// <summary>
        /// A faulted channel is aborted because Close on a faulted WCF channel throws. If
        /// Set_Appserver never ran, com is null and nothing happens.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
