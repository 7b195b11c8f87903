/*
 * Bridges COM clients to a remote WCF service. KBeDespb implements IKBeDespb and Midas.IAppServer,
 * and each method forwards to the channel held in com. Set_Appserver has to run first, because com
 * is null until then. Each method converts COM variants such as DBNull or a single object into the
 * object[] shapes the service contract expects, calls the channel, and turns service exceptions
 * into COMException. Several methods handle a CommunicationException by calling InicializaServer
 * and retrying once. InicializaServer rebuilds the channel from the saved endpoint values and
 * replays the last ProgramLogin input.
 */
using System;
using System.Runtime.InteropServices;

namespace KBeDespbBD
{
    /// <summary>
    /// The fixed GUID identifies this interface to COM. Registered clients bind to it, so changing
    /// it or reordering members breaks them.
    /// </summary>
    [Guid("4E3DA1B8-74DB-4E06-965F-A90B83D626A9")]
    [ComVisible(true)]
    public interface IKBeDespb
    {
        /// <summary>
        /// Saves both values so InicializaServer can later rebuild the same channel.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// InicializaServer treats a result of 1 as a failed login.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Generar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
    }
    /// <summary>
    /// AutoDual exposes every public member through a dual class interface, including the
    /// Midas.IAppServer methods. The ProgId lets late-bound clients create the object by name.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
     [ComVisible(true)]
     [Guid("3D20C135-CC0A-47A3-89C5-9DA78CBBD7E4")]
     [ProgId("KBeDespbBD.KBeDespb")]
    public class KBeDespb : IKBeDespb,  Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Appended to the exception type name on timeout and on some communication failures. For
        /// example, a timeout in AS_GetParams yields "System.TimeoutException" followed directly by
        /// this text.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Created and replaced only by Set_Appserver; every forwarding method and Dispose use it.
        /// Set_Appserver aborts the old channel before replacing it.
        /// </summary>
        private ServiceReference.IKBeDespbWCF com = null;

        /// <summary>
        /// Input of the most recent ProgramLogin call, kept so InicializaServer can log in again on
        /// a fresh channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of the replayed login; nothing else in this class reads it.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Receives the replayed login's error text, which becomes the COMException message when
        /// that login returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Saved endpoint arguments from the last Set_Appserver call, reused on reconnect.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        /// <summary>
        /// COM activation needs a public parameterless constructor. No channel is created here.
        /// </summary>
        public KBeDespb() {
        }
        /// <summary>
        /// Reconnects after a communication failure: it rebuilds the channel with the saved
        /// endpoint values, then logs in again with the saved input. The order matters, because
        /// login must go over the new channel. Only a result of 1 throws. ProgramLogin returns 0 on
        /// communication or timeout failure, so those cases fall through to the caller's retry.
        /// </summary>
        private void InicializaServer() {
            Set_Appserver(g_valueA, g_valueB);
            int resultado = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            if (resultado == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // Aborts the previous channel, which may be faulted, and replaces it. Every call after
            // this goes to the new endpoint.
            if (com != null)
            {
                ((System.ServiceModel.IClientChannel)com).Abort();
            }
            // The channel comes from the discovery wrapper built on the same two values. Later
            // calls reuse it until the next Set_Appserver.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKBeDespbWCF>(valueA, valueB).Channel;
        }
        /// <summary>
        /// A fault becomes a COMException with the fault text. A CommunicationException triggers
        /// one reconnect and retry. Any other exception becomes a COMException whose message is the
        /// type name concatenated with the message.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object STResult;
            try
            {
                STResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced by DBNull.Value so COM interop hands the caller a
                // VT_NULL variant rather than an empty one.
                if (STResult == null)
                    STResult = DBNull.Value;
                return STResult;
            }
            catch (System.ServiceModel.FaultException EX)
            {
                throw new COMException(EX.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only one retry happens. If the reconnect or the second call throws, the
                // exception leaves this catch block and reaches the COM caller unwrapped, because
                // sibling catch clauses do not handle it.
                InicializaServer();
                STResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (STResult == null)
                    STResult = DBNull.Value;
                return STResult;
            }
            catch (System.TimeoutException TimeoutEx)
            {
                // Not retried: the server may already have applied the delta.
                throw new COMException(TimeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName +  ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText,  ref object Params, ref object OwnerData)
        {
            object quer;
            // The service receives an empty string instead of null.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull Params is replaced by an empty string and then wrapped below. For example,
            // DBNull becomes [""], a scalar 5 becomes [5], and an object[] is passed through as
            // is.
            if (Params is System.DBNull)
            {
                Params = "";
            }
            object[] parame;
            if (Params is object[])
            {
                parame = (object[])Params;
            }
            else
            {
                parame = new object[1];
                parame[0] = Params;
            }

            try
            {
                quer = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parame, ref OwnerData);
                // The caller's Params is reset to an empty string after each successful call. Any
                // values the service writes back into parame are not copied out.
                Params = "";
                
                return quer;
            }
            catch (System.ServiceModel.FaultException EX)
            {
                throw new COMException(EX.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The reconnect reuses the already wrapped parame, so the input conversion is not
                // repeated.
                InicializaServer();
                quer = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parame, ref OwnerData);
                Params = "";
                return quer;
            }
            catch (System.TimeoutException)
            {
                
                    // Unlike most methods in this class, a timeout here also reconnects and
                    // retries once.
                    InicializaServer();
                    quer = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parame, ref OwnerData);
                    Params = "";
                    return quer;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] param;
            // DBNull becomes a one-element array holding an empty string. Any other value must
            // already be an object[], and this cast runs outside the try, so an
            // InvalidCastException reaches the caller unwrapped.
            if (Data is System.DBNull)
            {
                param = new object[1];
                param[0] = "";
            }
            else
            {
                param = (object[])Data;
            }
            try
            {
                

                return com.AS_DataRequest(ProviderName, param);
            }
            catch (System.ServiceModel.FaultException EX)
            {
                throw new COMException(EX.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // Single retry over the rebuilt channel, reusing the same param array.
                return com.AS_DataRequest(ProviderName, param);
            }
            catch (System.TimeoutException TimeoutEx)
            {
                    throw new COMException(TimeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public object AS_GetProviderNames()
        {
            try
            {
                // There is no input to convert. Failures follow the same mapping and single retry
                // as AS_GetParams and AS_RowRequest.
                return com.AS_GetProviderNames();

            }
            catch (System.ServiceModel.FaultException EX)
            {
                throw new COMException(EX.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException TimeoutEx)
            {
                throw new COMException(TimeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData passes by reference, so the service's updated value reaches the
                // caller, including on the retry path.
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (System.ServiceModel.FaultException EX)
            {
                throw new COMException(EX.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException TimeoutEx)
            {
                
                throw new COMException(TimeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is forwarded as the raw object without conversion.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException EX)
            {
                throw new COMException(EX.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException TimeoutEx)
            {

                throw new COMException(TimeoutEx.GetType().FullName + Message );
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// No reconnect here: every failure, including CommunicationException, surfaces as a
        /// COMException.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException EX)
            {
                throw new COMException(EX.Message);
            }
            catch (System.ServiceModel.CommunicationException EX)
            {
                throw new COMException(EX.Message);
            }
            catch (System.TimeoutException TimeoutEx)
            {
                throw new COMException(TimeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Failures split in two. A transport failure or timeout returns 0, with the message in
        /// p_txtError and a boxed 0 in p_data_out. A fault or any other exception throws a
        /// COMException instead.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
             try{
                 
                // The input is stored before the cast, so it is saved even when the call that
                // follows fails. InicializaServer relies on it for the replay.
                g_data_in = p_data_in;
                object[] pDataIN = (object[]) p_data_in;
                object[] pDataOUT;
                // A direct call with no reconnect. This method is itself the login step that
                // InicializaServer runs.
                int resultado =  com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return resultado;
            }
            catch (System.ServiceModel.FaultException EX)
            {
                throw new COMException(EX.Message);
            }
            catch (System.ServiceModel.CommunicationException EX)
            {
                // Both out parameters must be assigned on every returning path, so the
                // placeholders are set here.
                p_data_out = 0;
                p_txtError = EX.Message;
                return 0;
            }
            catch (System.TimeoutException TimeoutEx)
            {
                p_data_out = 0;
                p_txtError = TimeoutEx.Message;
                return 0;
            }
             catch (Exception ex)
            {
                
                throw new COMException( ex.Message);
            }
        }
        /// <summary>
        /// DBNull becomes [""], and any other input must be an object[]. Communication failures are
        /// not retried; they report the type name plus Message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] oInput;
            if (pDataIN is System.DBNull)
            {
                oInput = new object[1];
                oInput[0] = "";
            }
            else
            {
                oInput = (object[])pDataIN;
            }
            try
            {
                object[] oOutput;
                int result = com.Generic(oInput, out oOutput);
                pDataOUT = oOutput;
                return result;

            }
            catch (System.ServiceModel.FaultException EX )
            {
                throw new COMException(EX.Message);
            }
            catch (System.ServiceModel.CommunicationException EX)
            {
                throw new COMException(EX.GetType().FullName + Message );
            }
            catch (System.TimeoutException TimeoutEx)
            {

                throw new COMException(TimeoutEx.GetType().FullName +  Message );
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Plain pass-through. Every failure becomes a COMException, and the type name and text are
        /// separated by two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor() {

            try {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException EX)
            {
                throw new COMException(EX.Message);
            }
            catch (System.ServiceModel.CommunicationException EX)
            {
                throw new COMException(EX.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException TimeoutEx)
            {
                throw new COMException(TimeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Pass-through with no retry; the same exception mapping as BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg) {
            try
            {
                 com.ActualizarSalidas(pStCodProg );

            }
            catch (System.ServiceModel.FaultException EX)
            {
                throw new COMException(EX.Message);
            }
            catch (System.ServiceModel.CommunicationException EX)
            {
                throw new COMException(EX.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException TimeoutEx)
            {
                throw new COMException(TimeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT) {
            try
            {
                // The cast runs inside the try. A wrong input type becomes a COMException reading
                // "System.InvalidCastException", two spaces, then the cast message.
                object[] oInput = (object[])pArrPrograma ;
                object[] oOutput;
                com.BuscarPathProgramaArreglo(oInput, pStParams, pStTipUsua, pStCodUsua, out oOutput);
                pDataOUT = oOutput;
            }
            catch (System.ServiceModel.FaultException EX)
            {
                throw new COMException(EX.Message);
            }
            catch (System.ServiceModel.CommunicationException EX)
            {
                throw new COMException(EX.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException TimeoutEx)
            {
                throw new COMException(TimeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The array cast is inside the try, so a bad input is reported through the generic
                // branch. There is no reconnect on failure.
                object[] oInput = (object[])pDataIN;
                return com.GenerarRMT(oInput);
            }
            catch (System.ServiceModel.FaultException EX)
            {
                throw new COMException(EX.Message);
            }
            catch (System.ServiceModel.CommunicationException EX)
            {
                throw new COMException(EX.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException TimeoutEx)
            {
                throw new COMException(TimeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN) {
            try
            {
                // Same pattern as GenerarRMT, with no return value.
                object[] oInput = (object[])pDataIN;
                com.AsignaEmpresa(oInput);
            }
            catch (System.ServiceModel.FaultException EX)
            {
                throw new COMException(EX.Message);
            }
            catch (System.ServiceModel.CommunicationException EX)
            {
                throw new COMException(EX.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException TimeoutEx)
            {
                throw new COMException(TimeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError) {
            try
            {
                // The cast is repeated in the retry branch because variables declared in the try
                // are out of scope in the catch.
                object[] parame = (object[])pDataIN;
                object[] result;

                int querytodev = com.EjecutarSQL(parame, out result, out pStError);
                pDataOUT = result;
                return querytodev;
            }
            catch (System.ServiceModel.FaultException EX)
            {
                throw new COMException(EX.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // One reconnect and retry on transport failure. Out parameters are set only by the
                // call that succeeds.
                InicializaServer();
                object[] parame = (object[])pDataIN;
                object[] result;

                int querytodev = com.EjecutarSQL(parame, out result, out pStError);
                pDataOUT = result;
                return querytodev;
            }
            catch (System.TimeoutException TimeoutEx)
            {
                // Not retried: the server may already have executed the statement.
                throw new COMException(TimeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Pass-through with no retry. Communication failures and timeouts both report the type
        /// name plus Message.
        /// </summary>
        public int Generar(object pDataIn, out object pDataOut, out string pStError) {
            try
            {
                object[] oInput = (object[])pDataIn;
                object[] oOutput;
                int result = com.Generar(oInput, out oOutput, out pStError);
                pDataOut = oOutput;
                return result;
            }
            catch (System.ServiceModel.FaultException EX)
            {                
                throw new COMException(EX.Message);
            }
            catch (System.ServiceModel.CommunicationException EX)
            {
                throw new COMException(EX.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException TimeoutEx)
            {
                throw new COMException(TimeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Transport failures and timeouts both reconnect and retry once. Each branch recasts
        /// pDataIn and assigns both out parameters from the retried call.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError) {
            try
            {
                object[] parame = (object[])pDataIn;
                object[] result;

                int querytodev = com.Progreso(parame, out result, out pStError);
                pDataOut = result;
                return querytodev;
            }
            catch (System.ServiceModel.FaultException EX)
            {
                throw new COMException(EX.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object[] parame = (object[])pDataIn;
                object[] result;

                int querytodev = com.Progreso(parame, out result, out pStError);
                pDataOut = result;
                return querytodev;
            }
            catch (System.TimeoutException)
            {
                // A failure inside this retry propagates unwrapped, as in the other retry
                // branches.
                InicializaServer();
                object[] parame = (object[])pDataIn;
                object[] result;

                int querytodev = com.Progreso(parame, out result, out pStError);
                pDataOut = result;
                return querytodev;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, System.EventArgs e)
        {
        }
        /// <summary>
        /// Releases the current channel. Set_Appserver aborts the channels it replaces.
        /// </summary>
        public void Dispose()
        {
            // Nothing to release when Set_Appserver never ran.
            if (com != null)
            {
                // Close on a faulted channel throws, so a faulted channel is aborted instead. Any
                // other state is closed normally.
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
            }

        }



    }
}
