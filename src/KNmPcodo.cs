/*
 * Exposes a WCF service channel to COM callers, forwarding each public call to the channel held in
 * com and passing back its reply. Before forwarding, methods turn COM-style arguments such as
 * DBNull or a bare object into the object arrays the service contract expects. Set_Appserver must
 * run first because it creates the channel, and ProgramLogin records the input that reconnection
 * later replays. For chosen methods, a communication error (and for some, a timeout) makes
 * InicializaServer rebuild the channel and log in again, after which the call is repeated once.
 * Other failures are rethrown as COMException, so COM clients receive an error result instead of a
 * .NET exception; Dispose closes or aborts the channel.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;

using KactusDiscovery;
using KNmPcodoBD.ServiceReference;

namespace KNmPcodoBD
{
    [System.Runtime.InteropServices.GuidAttribute("0AC08DC7-B063-4797-A0F5-2CBCEA246217")]
    [System.Runtime.InteropServices.ProgId("KNmPcodoBD.KNmPcodo")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KNmPcodo : IKNmPcodo, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Text placed after the exception type name in errors raised for timeouts and, in several
        /// methods, lost connections; it tells the user the idle time was exceeded and asks them to
        /// sign in again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Current service channel, null until Set_Appserver runs; a call made before then raises a
        /// NullReferenceException, which the general catch in every forwarding method turns into a
        /// COMException.
        /// </summary>
        private IKNmPcodoWCF com;
        /// <summary>
        /// Input of the most recent ProgramLogin call, stored before the service answers and
        /// replayed by InicializaServer after the channel is rebuilt.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the output and error text of the replayed login; only the error text is read, to
        /// build the exception thrown when the relogin returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused by InicializaServer to open a
        /// replacement channel.
        /// </summary>
        string g_host;
        string g_port;
        /// <summary>
        /// Applies a delta through the service. A null reply is returned as DBNull.Value, which COM
        /// interop hands over as a null variant instead of an empty object reference.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object obj = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                    return DBNull.Value;
                else
                    return obj;
            }
            catch (System.ServiceModel.FaultException e1)
            {
                // This clause must stay ahead of the CommunicationException one, because
                // FaultException derives from it; a fault is an answer from the service, so its
                // message is rethrown without reconnecting.
                throw new COMException(e1.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and replays the stored login, then repeats the same call once; if the
                // relogin returns 1 a COMException with its error text is thrown instead, and a
                // failure of the repeated call propagates unwrapped.
                InicializaServer();
                object obj = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                    return DBNull.Value;
                else
                    return obj;
            }
            catch (System.TimeoutException)
            {
                // A timeout is handled like a lost connection here: reconnect, relogin and a
                // single repeated call.
                InicializaServer();
                object obj = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                    return DBNull.Value;
                else
                    return obj;
            }
            catch (System.Exception e)
            {
                // The exception type name is joined directly to its message with no separator, for
                // example a NullReferenceException when no channel exists yet.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Reads records through the service, which takes the parameters as an object array. They
        /// are normalised first: DBNull becomes [""], any other non-array value v becomes [v], and
        /// an existing array is sent as it is.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";

            object[] dataIN = new object[1];
            if (Params is object[] && !(Params is DBNull))
                dataIN = (object[])Params;
            else
                dataIN[0] = Params;
            try
            {
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref dataIN, ref OwnerData);
                // On success the caller's Params is reset to an empty string, so any values the
                // service writes back into dataIN never reach the caller.
                Params = "";
                return obj;
            }
            catch (System.ServiceModel.FaultException e1)
            {
                throw new COMException(e1.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The already normalised dataIN is resent after reconnecting, and Params is reset
                // just as on the first attempt.
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref dataIN, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (System.TimeoutException)
            {
                // A timeout is retried here too, as in AS_ApplyUpdates and EjecutarSQL.
                InicializaServer();
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref dataIN, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Sends a data request. DBNull becomes [""]; anything else must already be an object
        /// array, or the cast fails and reaches the caller as a COMException from the general
        /// catch.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            // Declared outside the try so the repeated call after a reconnect reuses the converted
            // array.
            object[] dataIN = null;
            try
            {
                if (!(Data is DBNull))
                    dataIN = (object[])Data;
                else
                {
                    dataIN = new object[1];
                    dataIN[0] = "";
                }
                return com.AS_DataRequest(ProviderName, dataIN);
            }
            catch (System.ServiceModel.FaultException e1)
            {
                throw new COMException(e1.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, dataIN);
            }
            catch (System.TimeoutException e)
            {
                // Unlike AS_ApplyUpdates and AS_GetRecords, a timeout is not retried; the caller
                // gets the type name directly followed by the idle-time message.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Only a communication error leads to a reconnect and one repeated call; a timeout is
        /// reported with the idle-time message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException e1)
            {
                throw new COMException(e1.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Same error handling as AS_GetProviderNames; OwnerData is passed by reference, so the
        /// repeated call starts from whatever the failed attempt left in it.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e1)
            {
                throw new COMException(e1.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Forwards a row request with the same reconnect-on-connection-error and report-on-timeout
        /// handling as the methods above.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e1)
            {
                throw new COMException(e1.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Executes a command with no reconnection at all: a communication error is rethrown with
        /// its own message and a timeout with the idle-time message, so nothing is repeated.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e1)
            {
                throw new COMException(e1.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Logs in through the service, storing the input first so InicializaServer can replay it
        /// even if this attempt fails. The integer result comes straight from the service;
        /// InicializaServer treats 1 as a failed login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            object[] pDataOUT;
            try
            {
                g_data_in = p_data_in;
                int myreturn;
                myreturn = com.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return myreturn;
            }
            catch (System.ServiceModel.FaultException e1)
            {
                throw new System.Runtime.InteropServices.COMException(e1.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // A lost connection or a timeout is not thrown. Instead the result is 0, the
                // output is the boxed number 0 instead of an array, and the error text carries the
                // exception message. Because InicializaServer calls this method, a connection
                // failure during relogin also yields 0 and raises nothing there.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (System.TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (System.Exception e)
            {
                throw (new COMException(e.Message));
            }
        }
        /// <summary>
        /// Opens a new channel each time, replaces com with it and aborts the previous one.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            // Kept so InicializaServer can rebuild the channel with the same endpoint.
            g_host = host;
            g_port = port;
            IKNmPcodoWCF previous = com;
            // The new channel is put in place before the old one is aborted, so com does not refer
            // to the aborted channel. Abort is used because it ends the old channel at once,
            // whatever its state.
            com = new ServiceWrapper<IKNmPcodoWCF>(host, port).Channel;
            if (previous != null)
                (previous as System.ServiceModel.IClientChannel).Abort();
        }
        /// <summary>
        /// Rebuilds the channel from the stored host and port, then logs in again with the stored
        /// input; the contract requires a session, so a fresh channel does not carry the earlier
        /// login. Only a result of 1 throws; any other result, including 0 after a connection
        /// failure, lets the caller go on to repeat its call.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw (new COMException(g_Txterror));
            }
        }
        /// <summary>
        /// Sends a generic request. DBNull input becomes [""]; otherwise the input must be an
        /// object array. No reconnection is tried: connection errors and timeouts both report the
        /// type name directly followed by the idle-time message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            try
            {
                object[] dataIN;
                if (pDataIN is DBNull)
                {
                    dataIN = new object[1];
                    dataIN[0] = "";
                }
                else
                    dataIN = (object[])pDataIN;
                object[] dataOUT;
                int myreturn = com.Generic(dataIN, out dataOUT);
                pDataOUT = dataOUT;
                return myreturn;
            }
            catch (System.ServiceModel.FaultException e1)
            {
                throw new COMException(e1.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw (new COMException(e.GetType().FullName + Message));
            }
            catch (System.TimeoutException e)
            {
                throw (new COMException(e.GetType().FullName + Message));
            }
            catch (System.Exception e)
            {
                throw (new COMException(e.GetType().FullName + e.Message));
            }
        }

        /// <summary>
        /// Returns the service's date value as is. From here on, errors place two spaces between
        /// the exception type name and the message text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException e1)
            {
                throw (new COMException(e1.Message));
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw (new COMException(e.GetType().FullName + "  " + Message));
            }
            catch (System.TimeoutException e)
            {
                throw (new COMException(e.GetType().FullName + "  " + Message));
            }
            catch (System.Exception e)
            {
                throw (new COMException(e.GetType().FullName + "  " + e.Message));
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Connection errors and timeouts are reported without reconnecting, as in the
                // neighbouring methods.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException e1)
            {
                throw (new COMException(e1.Message));
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw (new COMException(e.GetType().FullName + "  " + Message));
            }
            catch (System.TimeoutException e)
            {
                throw (new COMException(e.GetType().FullName + "  " + Message));
            }
            catch (System.Exception e)
            {
                throw (new COMException(e.GetType().FullName + "  " + e.Message));
            }


        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDataOUTV;
                // The program argument is cast to an object array before sending, and the returned
                // array is passed back as a plain object for COM.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUTV);
                pDataOUT = pDataOUTV;
            }
            catch (System.ServiceModel.FaultException e1)
            {
                throw (new COMException(e1.Message));
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw (new COMException(e.GetType().FullName + "  " + Message));
            }
            catch (System.TimeoutException e)
            {
                throw (new COMException(e.GetType().FullName + "  " + Message));
            }
            catch (System.Exception e)
            {
                throw (new COMException(e.GetType().FullName + "  " + e.Message));
            }

        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Returns the service's integer result unchanged; a non-array argument fails the
                // cast and is reported as System.InvalidCastException followed by two spaces and
                // its message.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException e1)
            {
                throw (new COMException(e1.Message));
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw (new COMException(e.GetType().FullName + "  " + Message));
            }
            catch (System.TimeoutException e)
            {
                throw (new COMException(e.GetType().FullName + "  " + Message));
            }
            catch (System.Exception e)
            {
                throw (new COMException(e.GetType().FullName + "  " + e.Message));
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same cast and error handling as GenerarRMT, with no result returned.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException e1)
            {
                throw (new COMException(e1.Message));
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw (new COMException(e.GetType().FullName + "  " + Message));
            }
            catch (System.TimeoutException e)
            {
                throw (new COMException(e.GetType().FullName + "  " + Message));
            }
            catch (System.Exception e)
            {
                throw (new COMException(e.GetType().FullName + "  " + e.Message));
            }
        }

        /// <summary>
        /// Runs a statement through the service and returns its integer result, output array and
        /// error text. Both a communication error and a timeout trigger a reconnect, a relogin and
        /// one repeated call with the same input.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataOUTV;
                int res;
                res = com.EjecutarSQL((object[])pDataIN, out pDataOUTV, out pStError);
                pDataOUT = pDataOUTV;
                return res;
            }
            catch (System.ServiceModel.FaultException e1)
            {
                throw (new COMException(e1.Message));
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // A second failure during the retry escapes unwrapped.
                InicializaServer();
                object[] pDataOUTV;
                int res;
                res = com.EjecutarSQL((object[])pDataIN, out pDataOUTV, out pStError);
                pDataOUT = pDataOUTV;
                return res;
            }
            catch (System.TimeoutException)
            {   
                // Same recovery as the communication case, including the cast of pDataIN being
                // redone on the repeated call.
                InicializaServer();
                object[] pDataOUTV;
                int res;
                res = com.EjecutarSQL((object[])pDataIN, out pDataOUTV, out pStError);
                pDataOUT = pDataOUTV;
                return res;
            }
            catch (System.Exception e)
            {
                throw (new COMException(e.GetType().FullName + "  " + e.Message));
            }
        }
        /// <summary>
        /// Handler with an empty body; nothing attaches it to the channel.
        /// </summary>
        void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        public void Dispose()
        {
            if (com != null)
            {
                // Calling Close on a faulted channel throws, so a faulted channel is aborted
                // instead; channels in other states are closed normally.
                if ((com as System.ServiceModel.IClientChannel).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    (com as System.ServiceModel.IClientChannel).Abort();
                }
                else
                {
                    (com as System.ServiceModel.IClientChannel).Close();
                }
            }
        }
    }
}
