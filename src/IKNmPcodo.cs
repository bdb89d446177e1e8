/*
 * Declares the COM-visible contract, under a fixed interface GUID, that KNmPcodo implements. It
 * covers choosing the application server host and port, logging in, and several service calls
 * whose data travels as loosely typed object values, with out parameters for results and error
 * text.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmPcodoBD
{
    [ComVisible(true)]
    [GuidAttribute("04ED6472-035A-4899-AA03-34C850DDEBCF")]
    public interface IKNmPcodo
    {
        void Set_Appserver(string host, string port);
        #region general
        /*...............................................................Metodos de Busqueda..........................*/
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        #endregion
    }
}
