/*
 * Declares the COM-visible contract, under a fixed interface GUID, for the server-access
 * component: endpoint setup, login, and operations that take variant payloads and give back int
 * status codes, out data and error text.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmCarntBD
{
    [ComVisible(true)
    , Guid("D1AA8F1D-7817-48CC-93D8-8EB257AA9778")]
    public interface IKNmCarnt
    {

        void Set_Appserver(String valueA, String valueB);
        /// <summary>
        /// Returns the service's int status; the implementing class treats 1 from this call as a
        /// failed re-login.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(Object pDataIn, out Object pDataOut, out String pStError);
        int Progreso(Object pDataIn, out Object pDataOut, out String pStError);

    }//IKNmCarnt
}//KNmCarntBD
