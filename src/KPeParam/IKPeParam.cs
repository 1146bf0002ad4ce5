/*
 * Declares the members COM clients call on KPeParam besides its AS_ methods. Set_Appserver must
 * run first to build the service channel. KPeParam forwards every other member to the WCF
 * operation of the same name, and its object parameters are expected to hold arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace KPeParamBD
{
    /// <summary>
    /// The fixed GUID is how registered COM clients identify this interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("73C6D627-1D98-4B8D-805F-6E59A8E93CE8")]
    public interface IKPeParam 
    {
        void Set_Appserver(string direccion, string servicio);

        /// <summary>
        /// Conecta al programa
        /// </summary>
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
 
        int Generic(Object pDataIN, out Object pDataOUT);

        System.DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);

        int GenerarRMT(Object pDataIN);

        void AsignaEmpresa(Object pDataIN);

        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }
}
