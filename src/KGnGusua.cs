/*
 * Exposes a COM-visible object that forwards each data-provider and application call to a WCF
 * service channel and reports failures to the COM caller as COMException. Set_Appserver must run
 * first: it records host and port and builds the channel in com. ProgramLogin then logs in and
 * remembers its input. On a CommunicationException, several methods call InicializaServer, which
 * rebuilds the channel from the stored host and port, replays the stored login, and repeats the
 * call once. Arguments arriving as COM variants are reshaped into the object arrays the service
 * contract expects, and DBNull is replaced by an empty string where it is accepted.
 */
namespace KGnGusuaBD
{
    using System.Runtime.InteropServices;
    using System;

    /// <summary>
    /// COM registration: AutoDual generates a class interface covering the public members for both
    /// early and late binding, and the ProgId is the name COM clients use to create the object.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("9E0E8DA2-8768-4231-90F7-29D5BD275A5F")]
    [ProgId("KGnGusuaBD.KGnGusua")]

    public class KGnGusua : IKGnGusua, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Client channel to the service, created by Set_Appserver and null until then. Before that
        /// call, any forwarding call fails with a NullReferenceException, which the general catch
        /// turns into a COMException.
        /// </summary>
        private ServiceReference.IKGnGusuaWCF com;
        /// <summary>
        /// Login input kept by ProgramLogin, so InicializaServer can replay the same login after
        /// rebuilding the channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the output and error text of the login replayed by InicializaServer. When that
        /// login returns 1, the error text becomes the COMException message.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused by InicializaServer to rebuild
        /// the channel.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// Text appended to the exception type name when a timeout or lost connection is reported
        /// to the caller instead of being retried.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Constructor
        /// </summary>
        public KGnGusua()
        {
        }
        /// <summary>
        /// Reconnects and logs in again: Set_Appserver aborts the current channel and builds a new
        /// one, then ProgramLogin replays g_data_in. Only a return of 1 throws. A 0 produced by
        /// ProgramLogin's own communication or timeout handling lets the caller go on to its retry
        /// on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(this.g_host, this.g_port);

            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }
        /// <summary>
        /// Forwards the update delta and, on a lost connection, reconnects and sends it once more.
        /// The retry sits outside any try, so a second failure reaches the caller as the raw
        /// exception rather than a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object resultado;
            try
            {
                resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result from the service is returned as DBNull.Value, so the COM caller
                // receives a null variant instead of an empty reference.
                return resultado == null ? DBNull.Value : resultado;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException, so this clause has to stay
                // ahead of the CommunicationException one; otherwise service faults would trigger
                // a reconnect and resend. The fault text is passed on without the type name.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return resultado == null ? DBNull.Value : resultado;
            }
            catch (System.TimeoutException ex)
            {
                // The server may have applied the delta already, so it is not sent again.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                // Other exceptions carry their type name followed directly by the message, with no
                // separator between them.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Accepts Params as any variant, but the contract needs object[]. For example, Params =
        /// DBNull becomes "" and is sent as { "" }, Params = 5 is sent as { 5 }, and an existing
        /// array is sent as it is.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";
            object[] parametros;
            if (Params is object[])
            {
                parametros = (object[])Params;
            }
            else
            {
                parametros = new object[1];
                parametros[0] = Params;
            }
            object resultado;
            try
            {
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                // Whatever the service wrote back into parametros is dropped, and the caller's
                // Params comes back as an empty string on every successful path.
                Params = "";
                return resultado;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return resultado;

            }
            catch (System.TimeoutException)
            {
                // Unlike the other methods, a timeout here takes the same reconnect-and-retry path
                // as a lost connection, again with an unguarded second call.
                InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Data must be either DBNull, which is sent as the one-element array { "" }, or already an
        /// object[]. The cast runs before the try, so any other value escapes as an
        /// InvalidCastException instead of a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] parametros;
            if (!(Data is DBNull))
            {
                parametros = (object[])Data;
            }
            else
            {
                parametros = new object[1];
                parametros[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, parametros);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and makes one unguarded retry, as in AS_ApplyUpdates.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, parametros);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Provider names, parameters and row requests follow the same pattern: forward the call,
        /// reconnect and retry once on a lost connection, and report timeouts with the inactivity
        /// text.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// OwnerData is passed by reference, so the service's changes to it reach the caller on the
        /// retry path as well.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Executes a command without the reconnect path: a lost connection is reported as a
        /// COMException carrying the communication error text, and any re-run is left to the
        /// caller.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Records the endpoint and replaces the channel; callers follow this with ProgramLogin, as
        /// InicializaServer does. The old channel is aborted rather than closed, which drops it at
        /// once without waiting on a faulted or busy connection.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_host = valueA;
            g_port = valueB;
            if (this.com != null)
                (this.com as System.ServiceModel.ICommunicationObject).Abort();
            this.com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKGnGusuaWCF>(valueA, valueB).Channel;

        }
        /// <summary>
        /// Logs in on the current channel. Communication failures and timeouts do not throw: they
        /// return 0, set p_data_out to the boxed integer 0 and put the exception text in
        /// p_txtError. A 0 can therefore come either from the service or from a transport failure.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so even a login that fails here is the one
                // InicializaServer replays later.
                g_data_in = p_data_in;
                object[] pData_in = (object[])p_data_in;
                object[] pData_out;
                int resultado = com.ProgramLogin(pData_in, out pData_out, out p_txtError);
                p_data_out = pData_out;
                return resultado;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (System.TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }
        /// <summary>
        /// Generic call with no retry: lost connections and timeouts both report the inactivity
        /// text. DBNull input is sent as { "" }. Any other non-array input fails the cast before
        /// the try and escapes as InvalidCastException.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pData_in;
            if (pDataIN is DBNull)
            {
                pData_in = new object[1];
                pData_in[0] = "";
            }
            else
            {
                pData_in = (object[])pDataIN;
            }
            try
            {
                object[] pData_out;
                int resultado = com.Generic(pData_in, out pData_out);
                pDataOUT = pData_out;
                return resultado;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Returns the server's date and time with no reconnect. Every failure becomes a
        /// COMException, with two spaces between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  "  + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  "  + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Forwards the program code using the same no-retry error mapping as BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  "  + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  "  + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// The cast sits inside the try here, so a non-array pArrPrograma is reported as a
        /// COMException naming InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pArrProgramas = (object[])pArrPrograma;
                object[] pData_out;
                com.BuscarPathProgramaArreglo(pArrProgramas, pStParams, pStTipUsua, pStCodUsua, out pData_out);
                pDataOUT = pData_out;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Casts inside the try and never retries: a lost connection or timeout is reported with
        /// the inactivity text rather than resent.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pData_in = (object[])pDataIN;
                return com.GenerarRMT(pData_in);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " +Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " +Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Same shape as GenerarRMT: a cast inside the try, no reconnect, and no value returned to
        /// the caller.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pData_in = (object[])pDataIN;
                com.AsignaEmpresa(pData_in);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Runs a statement on the service. A lost connection reconnects and sends it once more,
        /// but a timeout does not.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pData_in = (object[])pDataIN;
                object[] pData_out;
                int resultado = com.EjecutarSQL(pData_in, out pData_out, out pStError);
                pDataOUT = pData_out;
                return resultado;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The input is cast again because pData_in from the try block is out of scope in
                // the catch. The retry is unguarded, so its failure reaches the caller unwrapped.
                object[] pData_in = (object[])pDataIN;
                object[] pData_out;
                int resultado = com.EjecutarSQL(pData_in, out pData_out, out pStError);
                pDataOUT = pData_out;
                return resultado;
            }
            catch (System.TimeoutException ex)
            {
                // The server may have run the statement already, so it is not sent again.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName +  "  " +  ex.Message);
            }
        }
        private void OnChannelFaulted(object sender, System.EventArgs e)
        {
        }
        /// <summary>
        /// Releases the channel. A faulted channel is aborted, because Close on a faulted WCF
        /// channel throws; any other state uses Close so the channel shuts down gracefully. com is
        /// not set to null afterwards.
        /// </summary>
        public void Dispose()
        {                            
            if (com != null)
            {
                if ((com as System.ServiceModel.IClientChannel).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    (com as System.ServiceModel.ICommunicationObject).Abort();
                }
                else
                {
                    (com as System.ServiceModel.ICommunicationObject).Close();
                }
            }
        }
    }
}
