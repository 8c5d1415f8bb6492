/*
 * Declares the COM-visible contract that KAcPaorg implements: choosing the server endpoint,
 * logging in, and passing object arrays to remote calls for generic requests, SQL execution, the
 * server date and related operations.
 */
using System;
using System.Runtime.InteropServices;

namespace KAcPaorgBD
{
    [ComVisible(true)]
    [Guid("34ABC946-A681-4A60-B5FA-D1C983D5FECB")]
    public interface IKAcPaorg
    {

        void Set_Appserver(string valueA, string valueB);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
		
		void AsignaEmpresa(object pDataIN);

    }
}
