/*
 * Exposes a session-based WCF service to COM clients. Each public method converts its variant
 * arguments into object arrays, forwards them over the shared channel com, and turns WCF failures
 * into COMException or, in a few methods, into a 0 result with error text. Set_Appserver must run
 * first to build the channel, and ProgramLogin then opens the server session and remembers its
 * input. Several wrappers handle a communication error, and some handle a timeout, by calling
 * InicializaServer, which rebuilds the channel from the stored endpoint values and replays the
 * stored login before retrying once. Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;


namespace KNmCarntBD
{
    /// <summary>
    /// Registered for COM with a fixed class GUID and ProgId; AutoDual generates a class interface
    /// usable both late-bound and through the vtable, and Midas.IAppServer adds the AS_ provider
    /// calls wrapped below.
    /// </summary>
    [ComVisible(true)
    , ClassInterface(ClassInterfaceType.AutoDual)
    , Guid("B06DCBC8-32F7-4F82-9588-4849F28D05A8")
    , ProgId("KNmCarntBD.KNmCarnt")]
    public class KNmCarnt : IKNmCarnt, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The one channel every wrapper calls through. It is null until Set_Appserver runs, so a
        /// call before that fails with NullReferenceException, which the general handler reports as
        /// a COMException. It is cast to IClientChannel wherever its state is read or it is aborted
        /// or closed.
        /// </summary>
        KNmCarntBD.ServiceReference.IAppServerService com;

        /// <summary>
        /// Last input given to ProgramLogin, kept so InicializaServer can replay the same login on
        /// a fresh channel; g_data_out and g_Txterror only receive that replayed call's outputs.
        /// </summary>
        private object g_data_in = null;
        private object g_data_out = null;
        private string g_Txterror = null;
        /// <summary>
        /// Appended to the exception type name for communication and timeout failures; it tells the
        /// user the idle time has run out and to log in again. A timeout in AS_GetProviderNames,
        /// for example, yields "System.TimeoutException" followed directly by this text, with no
        /// separator.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Endpoint values last given to Set_Appserver, reused by InicializaServer to rebuild the
        /// channel after a failure.
        /// </summary>
        private String g_servidor = null;
        private String g_servicio = null;

        public KNmCarnt()
        {
        }

        /// <summary>
        /// Re-establishes the session after a channel failure: a new channel from the stored
        /// values, then the stored login. A login result of 1 is raised as a COMException with the
        /// server's error text; any other result lets the caller go on to its retry.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_servicio);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }
        /// <summary>
        /// Aborts the previous channel and replaces it. The new channel has no login
        /// session until ProgramLogin is called.
        /// </summary>
        public void Set_Appserver(String valueA, String valueB)
        {
            g_servidor = valueA;
            g_servicio = valueB;

            // Abort drops the old channel at once without waiting on a graceful close, which a
            // faulted channel could not complete anyway.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<KNmCarntBD.ServiceReference.IAppServerService>(valueA, valueB).Channel;
        }
        #region Wrappers ADO
        /// <summary>
        /// Handler order matters in every wrapper: FaultException derives from
        /// CommunicationException, so it must be caught first, or a server-side fault would trigger
        /// a re-login and send the delta a second time.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object vResult;

            try
            {
                vResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop marshals as a Null
                // variant rather than Empty.
                return (vResult == null) ? DBNull.Value : vResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //  Error de comunicaciones:
                //  Intenta lanzar la petición, lanza excepción para inicializar,
                //  cambiar endpoint y cosas así
                //  Una vez realizado, reintenta el acceso al WCF
                InicializaServer();

                // Second and last attempt: an exception from this call is not caught by the
                // sibling handlers and leaves the method without the COMException wrapping.
                vResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                return (vResult == null) ? DBNull.Value : vResult;
            }
            catch (TimeoutException ex)
            {
                // The server may already have applied the delta: log in again, but do not resend it.
                InicializaServer();

                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }//AS_ApplyUpdates
        /// <summary>
        /// Params is normalised to an object array before any call: DBNull becomes "" and then,
        /// like any other non-array value, is wrapped, so DBNull gives [""], a string "x" gives
        /// ["x"], and an object[] is passed as it is.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object vResult;
            // The contract types CommandText as a string; null is sent as empty text.
            if (CommandText == null) { CommandText = ""; }
            if (Params is System.DBNull) { Params = ""; }
            Object[] Param;
            if (Params is Object[] && !(Params is System.DBNull))
                Param = (Object[])Params;
            else
            {
                Param = new Object[1];
                Param[0] = Params;
            }

            try
            {
                vResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Param, ref OwnerData);
                //CUANDO SE DEVUELVE EL RECORDSET EL PARAMETRO DE SQL DEBERIA LIMPIARSE. SINO UN PROC QUE INTENTA LEER OTRA COSA EN EL FUTURO NOS DEVOLVERA UN DATASET ANTERIOR EL CUAL INTENTARA LEER
                Params = ""; // Params mucho ojo se supone q debe pasarse por referencia
                return vResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //  Error de comunicaciones:
                //  Intenta lanzar la petición, lanza excepción para inicializar,
                //  cambiar endpoint y cosas así
                //  Una vez realizado, reintenta el acceso al WCF
                InicializaServer();

                // The retry reuses Param and CommandText exactly as prepared above, so the same
                // request is sent again; RecsOut and OwnerData then come from this call.
                vResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Param, ref OwnerData);
                Params = ""; // Params mucho ojo se supone q debe pasarse por referencia
                return vResult;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here also repeats the request after re-login,
                // with the same inputs.
                InicializaServer();

                vResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Param, ref OwnerData);
                Params = ""; // Params mucho ojo se supone q debe pasarse por referencia
                return vResult;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }//AS_GetRecords


        /// <summary>
        /// DBNull data is replaced by a one-element array holding ""; any other value must already
        /// be an object[], otherwise the cast throws InvalidCastException and the general handler
        /// reports it as a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            // Declared outside the try so the retry after a communication error sends the same
            // converted array.
            Object[] Dat = null;

            try
            {
                if (!(Data is DBNull))
                    Dat = (Object[])Data;
                else
                {
                    Dat = new Object[1];
                    Dat[0] = "";
                }
                return com.AS_DataRequest(ProviderName, Dat);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //  Error de comunicaciones:
                //  Intenta lanzar la petición, lanza excepción para inicializar,
                //  cambiar endpoint y cosas así
                //  Una vez realizado, reintenta el acceso al WCF
                InicializaServer();

                return com.AS_DataRequest(ProviderName, Dat);
            }
            catch (TimeoutException ex)
            {
                // A timeout is reported without re-login or retry, leaving the current channel in
                // place.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }//AS_DataRequest


        /// <summary>
        /// Retries once after re-login on a communication error; timeouts and all other failures
        /// become COMException.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //  Error de comunicaciones:
                //  Intenta lanzar la petición, lanza excepción para inicializar,
                //  cambiar endpoint y cosas así
                //  Una vez realizado, reintenta el acceso al WCF
                InicializaServer();

                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }//AS_GetProviderNames

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by ref through both attempts, so the caller sees the value
                // left by whichever call returned.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //  Error de comunicaciones:
                //  Intenta lanzar la petición, lanza excepción para inicializar,
                //  cambiar endpoint y cosas así
                //  Una vez realizado, reintenta el acceso al WCF
                InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }//AS_GetParams


        /// <summary>
        /// Row is forwarded without conversion; as with AS_GetParams, only a communication error
        /// leads to re-login and one retry.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //  Error de comunicaciones:
                //  Intenta lanzar la petición, lanza excepción para inicializar,
                //  cambiar endpoint y cosas así
                //  Una vez realizado, reintenta el acceso al WCF
                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }//AS_RowRequest


        /// <summary>
        /// Unlike the other AS_ wrappers, a communication error here is not retried: it is reported
        /// with its own message and no re-login, and the current channel is left as it is.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }//AS_Execute
        #endregion
        #region Wrappers DLL
        /// <summary>
        /// Opens the server session. The input is stored in g_data_in before the cast and the call,
        /// so even an attempt that fails becomes the login InicializaServer replays later;
        /// p_data_in must be an object[], or the cast failure ends as a COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] pDataIN = (Object[])p_data_in;
                Object[] pDataOUT;
                // The service's int status is passed through unchanged; InicializaServer reads 1
                // as failure.
                Int32 vResult = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return vResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication and timeout errors are not thrown: the caller gets 0, a boxed 0 as
                // output data and the exception text. Because 0 is not 1, InicializaServer does
                // not throw in this case and its caller moves on to its retry.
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
                throw new COMException(ex.Message);
            }
        }
        /// <summary>
        /// DBNull input becomes a one-element array holding ""; otherwise the input must be an
        /// object[]. There is no retry: communication errors and timeouts are both reported with
        /// the inactivity text.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] Params;
            try
            {
                if (pDataIN is System.DBNull)
                {
                    Params = new Object[1];
                    Params[0] = "";
                }
                else
                {
                    Params = (Object[])pDataIN;
                }

                object[] pDataOutWCF;
                Int32 vResult = com.Generic(Params, out pDataOutWCF);
                pDataOUT = pDataOutWCF;
                return vResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }//Generic

        /// <summary>
        /// No retry. From here on, wrappers put two spaces between the exception type name and the
        /// text, unlike the AS_ wrappers above.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }//BuscarFechaServidor

        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                // A void call: success is shown only by the absence of a COMException.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }//ActualizarSalidas

        /// <summary>
        /// pArrPrograma must be an object[]; the three strings go through unchanged and the output
        /// array is handed back boxed as an object.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT)
        {
            try
            {
                Object[] pDataIN = (Object[])pArrPrograma;
                Object[] pDataOutWCF;
                com.BuscarPathProgramaArreglo(pDataIN, pStParams, pStTipUsua, pStCodUsua, out pDataOutWCF);
                pDataOUT = pDataOutWCF;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }//BuscarPathProgramaArreglo

        /// <summary>
        /// Returns the service's int result unchanged; every failure, including a bad cast of
        /// pDataIN, surfaces as a COMException.
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                Object[] Params = (Object[])pDataIN;
                return com.GenerarRMT(Params);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }//GenerarRMT

        /// <summary>
        /// pDataIN must be an object[]; as with the other void wrappers, nothing is returned, and
        /// no retry is made on any error.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                Object[] Params = (Object[])pDataIN;
                com.AsignaEmpresa(Params);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }//AsignaEmpresa

        /// <summary>
        /// Retries once after re-login on communication errors, sending the same SQL payload again.
        /// On a timeout the server may already have run it: it logs in again but does not resend it.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] Params = (Object[])pDataIN;
                Object[] pDataOUTWCF;
                Int32 vResult = com.EjecutarSQL(Params, out pDataOUTWCF, out pStError);
                pDataOUT = pDataOUTWCF;
                return vResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                // The input is cast again because the Params declared in the try block is out of
                // scope here; both out values are taken from this second call.
                Object[] Params = (Object[])pDataIN;
                Object[] pDataOUTWCF;
                Int32 vResult = com.EjecutarSQL(Params, out pDataOUTWCF, out pStError);
                pDataOUT = pDataOUTWCF;
                return vResult;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();

                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }//EjecutarSQL

        /// <summary>
        /// Unlike EjecutarSQL and Progreso, communication and timeout errors are neither retried
        /// nor thrown: they return 0 with a boxed 0 as output and the exception text in pStError,
        /// so callers need to check pStError as well as the result.
        /// </summary>
        public int Procesar(Object pDataIn, out Object pDataOut, out String pStError)
        {
            try
            {
                Object[] pDataIN = (Object[])pDataIn;
                Object[] pDataOUT;
                Int32 vResult = com.Procesar(pDataIN, out pDataOUT, out pStError);
                pDataOut = pDataOUT;
                return vResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                pDataOut = 0;
                pStError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                pDataOut = 0;
                pStError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }//Procesar

        /// <summary>
        /// Retries once after re-login on both communication errors and timeouts, sending the same
        /// input again; an exception from the retry leaves the method without the COMException
        /// wrapping.
        /// </summary>
        public int Progreso(Object pDataIn, out Object pDataOut, out String pStError)
        {
            try
            {
                Object[] pDataIN = (Object[])pDataIn;
                Object[] pDataOUT;
                Int32 vResult = com.Progreso(pDataIN, out pDataOUT, out pStError);
                pDataOut = pDataOUT;
                return vResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                Object[] pDataIN = (Object[])pDataIn;
                Object[] pDataOUT;
                Int32 vResult = com.Progreso(pDataIN, out pDataOUT, out pStError);
                pDataOut = pDataOUT;
                return vResult;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                // Same steps as the communication-error branch: cast the input again, call once
                // more, and pass the new results through.
                Object[] pDataIN = (Object[])pDataIn;
                Object[] pDataOUT;
                Int32 vResult = com.Progreso(pDataIN, out pDataOUT, out pStError);
                pDataOut = pDataOUT;
                return vResult;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }//Progreso
        #endregion
        #region PROCEDIMIENTOS PRIVADOS
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #endregion
        #region IDisposable Members

        /// <summary>
        /// Abort is used on a faulted channel because Close on a faulted WCF channel throws;
        /// otherwise Close ends the session gracefully. Nothing happens when Set_Appserver never
        /// ran and com is still null.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

        #endregion
    }//KNmCarnt
}//KNmCarntBD
