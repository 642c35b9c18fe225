/*
 * Exposes a COM-visible object that forwards each call to a sessioned WCF service through the
 * proxy held in com. It converts COM variants into the object[] shapes the service contract
 * expects and turns service errors into COMException. Set_Appserver must run first to build the
 * channel, and ProgramLogin should run next, because its input is kept for later replay. On a
 * CommunicationException, some methods (and AS_GetRecords also on a TimeoutException) call
 * InicializaServer, which rebuilds the channel from the stored endpoint values, repeats the login
 * with the stored input and retries the call once. Dispose closes the channel, or aborts it if it
 * is faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

namespace KNmBatieBD
{
    /// <summary>
    /// COM lays out this interface's members in declaration order under its fixed GUID, so
    /// reordering or changing signatures affects COM callers already built against it.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("8B680213-97B9-4BC8-9456-57C301D83E5A")]
    public interface IKNmBatie
    {
        /// <summary>
        /// The two values are stored for reconnects and passed unchanged to ServiceWrapper, whose
        /// Channel becomes the proxy used by every other member.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);

        /// <summary>
        /// Returns 1 with the error text in p_txtError when the service cannot be reached;
        /// otherwise the service's own result and outputs are returned.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual also exposes the class's public members directly to COM, and the ProgId lets COM
    /// clients create the object by name.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [GuidAttribute("BD878778-A97F-48F5-A8DB-D34DD0A8D40A")]
    [ProgIdAttribute("KNmBatieBD.KNmBatie")]
    public class KNmBatie : IKNmBatie, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs and replaced on every reconnect; the code casts it to
        /// IClientChannel to abort or close it, so it must be a WCF channel proxy.
        /// </summary>
        private ServiceReference.IKNmBatieWCF com;

        #region Funciones con esquema similar al APPSERVER

        #region Implementacion interface Midas.IAppServer

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // A null result is turned into DBNull.Value, so the COM caller receives a database
                // null rather than an empty variant.
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return result;
                }

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // The call is retried exactly once on the rebuilt channel. A failure in
                // InicializaServer or in the retry is not caught here and reaches the caller as
                // thrown.
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return result;
                }
            }
            catch (TimeoutException e)
            {
                // The COM error text is the exception's full type name followed directly by the
                // fixed inactivity Message, not the exception's own message. Timeouts here do not
                // reconnect.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service expects a non-null command and an object[] of parameters, so null and
            // DBNull inputs are normalized before the call.
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is System.DBNull)
            {
                Params = "";
            }

            // A scalar is wrapped in a one-element array. For example, Params = 5 becomes {5}, and
            // a DBNull Params becomes {""}; an array is passed through as is.
            object[] parList;
            if (Params is object[])
            {
                parList = (object[])Params;
            }
            else
            {
                parList = new object[1];
                parList[0] = Params;
            }
            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parList, ref OwnerData);
                // The service may change the parameter array, so Params is written back. A caller
                // that passed a scalar therefore gets an object[] back.
                Params = parList;
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parList, ref OwnerData);
                Params = parList;
                return result;
            }
            catch (TimeoutException)
            {
                // Unlike the other AS_ methods, a timeout here also triggers a reconnect and one
                // retry, instead of becoming a COMException.
                InicializaServer();

                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parList, ref OwnerData);
                Params = parList;
                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] datosProv;
            // DBNull becomes {""}. Any other non-array value fails the cast, and because the cast
            // sits before the try, that InvalidCastException reaches the caller unwrapped.
            if (!(Data is System.DBNull))
            {
                datosProv = (object[])Data;
            }
            else
            {
                datosProv = new object[1];
                datosProv[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, datosProv);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, datosProv);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // AS_Execute never reconnects. A communication error becomes a COMException
                // carrying the exception's own message.
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion
        #endregion
        
        /// <summary>
        /// g_data_in, g_valueA and g_valueB are the state InicializaServer replays. g_data_out and
        /// g_Txterror only receive that replayed login's outputs.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        string g_valueA;
        string g_valueB;

        #region Funciones generalizables del nuevo protocolo
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast, so even a login that then fails replaces
                // what later reconnects will send.
                g_data_in = p_data_in;
                object[] inputLogin = (object[])p_data_in;
                object[] outputGeneric;
                int respuesta = com.ProgramLogin(inputLogin, out outputGeneric, out p_txtError);

                p_data_out = outputGeneric;
                return respuesta;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // A CommunicationException returns 1 with the message in p_txtError and a boxed 0
                // as output instead of throwing. InicializaServer relies on that 1 to detect a
                // failed re-login.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] paraInput;
            // A DBNull input is sent as {""}. Any other input must already be an object[], and the
            // cast sits outside the try, so a failed cast is not turned into a COMException.
            if (pDataIN is System.DBNull)
            {
                paraInput = new object[1];
                paraInput[0] = "";
            }
            else
            {
                paraInput = (object[])pDataIN;
            }

            try
            {
                object[] respuesta;
                int retorno = com.Generic(paraInput, out respuesta);
                pDataOUT = respuesta;
                return retorno;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Generic does not reconnect. Both communication and timeout errors report the
                // type name plus the fixed inactivity Message.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Here the type name and the fixed Message are separated by two spaces. No
                // reconnect is attempted for either failure kind.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // This cast is inside the try, so a non-array input becomes a COMException whose
                // text starts with the InvalidCastException type name.
                object[] arrPrograma = (object[])pArrPrograma;
                object[] outputStructPrograms;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out outputStructPrograms);

                pDataOUT = outputStructPrograms;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The caller's variant must hold an object[]; anything else is reported through
                // the generic catch below.
                object[] pStruct = (object[])pDataIN;
                int intSalida = com.GenerarRMT(pStruct);

                return intSalida;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pData = (object[])pDataIN;
                com.AsignaEmpresa(pData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            // Declared outside the try so both the normal path and the retry branch can assign the
            // out value.
            object[] outputDatos;
            try
            {
                object[] pData = (object[])pDataIN;
                int intSalida = com.EjecutarSQL(pData, out outputDatos, out pStError);
                pDataOUT = outputDatos;

                return intSalida;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // After reconnecting, the input is cast again because the earlier local is scoped
                // to the try block. Exceptions from the retry propagate unwrapped.
                InicializaServer();
                object[] pData = (object[])pDataIN;
                int respuesta = com.EjecutarSQL(pData, out outputDatos, out pStError);
                pDataOUT = outputDatos;

                return respuesta;
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion
        
        public KNmBatie()
        {
        }

        /// <summary>
        /// Used as the text for communication and timeout errors in place of the exception's own
        /// message.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Needs Set_Appserver and ProgramLogin to have run earlier. Otherwise it rebuilds the
        /// channel from null values and logs in with a null input.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            // A result of 1 (which ProgramLogin also returns when the service is unreachable) is
            // treated as a failed re-login and raised as a COMException carrying the login's error
            // text.
            int respuesta = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            if (respuesta == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // The old channel is aborted rather than closed, because it may already be faulted;
            // Close on a faulted channel would throw.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<ServiceReference.IKNmBatieWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Cierra el canal de comunicaciones
        /// </summary>
        public void Dispose()
        {
            // Calling Dispose before Set_Appserver does nothing, because com is still null.
            if (com != null)
            {
                IClientChannel canal = (IClientChannel)com;
                // A faulted channel can only be aborted. Calling Close on it would throw
                // CommunicationObjectFaultedException.
                if (canal.State == CommunicationState.Faulted)
                {
                    canal.Abort();
                }
                else
                {
                    canal.Close();
                }
            }
        }
    }

}
