// Stand-in for the application server behind ServiceReference.IKBeDespbWCF, which can't be had
// here. It runs under Mono's WCF: mono AppServer.exe <port> <user> <password>. Every answer is
// computed from the input; provider data lives in one store for the whole process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using System.Xml;
using KBeDespbBD.ServiceReference;

namespace AppServer
{
    class Proveedor
    {
        public object Datos;
        public object Parametros;
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class ServidorKBeDespb : IKBeDespbWCF
    {
        public static string Usuario;
        public static string Clave;
        static readonly Dictionary<string, Proveedor> Proveedores = new Dictionary<string, Proveedor>();

        private bool conectado;
        private object[] empresa;
        private string salidas;

        static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            if (arreglo != null)
            {
                return "{" + string.Join(", ", arreglo.Select(Texto)) + "}";
            }
            return valor == null ? "null" : valor.ToString();
        }

        /// <summary>
        /// Prints the call with its arguments, and refuses it in a session that has not logged in.
        /// </summary>
        void Recibir(string operacion, params object[] argumentos)
        {
            Console.WriteLine(operacion + "(" + string.Join(", ", argumentos.Select(Texto)) + ")");
            if (!conectado)
            {
                throw new FaultException("Sesion sin login: " + operacion + " no se puede ejecutar");
            }
        }

        static Proveedor Buscar(string ProviderName)
        {
            Proveedor proveedor;
            if (!Proveedores.TryGetValue(ProviderName, out proveedor))
            {
                proveedor = new Proveedor();
                Proveedores[ProviderName] = proveedor;
            }
            return proveedor;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Recibir("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (Proveedores)
            {
                Buscar(ProviderName).Datos = Delta;
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Recibir("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object datos;
            lock (Proveedores)
            {
                datos = Buscar(ProviderName).Datos;
            }
            RecsOut = datos == null ? 0 : 1;
            OwnerData = ProviderName;
            return datos;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Recibir("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Recibir("AS_GetProviderNames");
            lock (Proveedores)
            {
                return Proveedores.Keys.Cast<object>().ToArray();
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Recibir("AS_GetParams", ProviderName, OwnerData);
            lock (Proveedores)
            {
                return Buscar(ProviderName).Parametros;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Recibir("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Recibir("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            lock (Proveedores)
            {
                Buscar(ProviderName).Parametros = Params;
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin(" + Texto(pDataIN) + ")");
            conectado = pDataIN != null && pDataIN.Length >= 2 && Usuario.Equals(pDataIN[0]) && Clave.Equals(pDataIN[1]);
            if (!conectado)
            {
                pDataOUT = new object[0];
                pStError = "Login rechazado: usuario o clave incorrectos";
                return 1;
            }
            pDataOUT = new object[] { pDataIN[0] };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Recibir("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Recibir("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Recibir("ActualizarSalidas", pStCodProg);
            salidas = pStCodProg;
            Console.WriteLine("Salidas de la sesion: " + salidas);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Recibir("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Recibir("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Recibir("AsignaEmpresa", (object)pDataIN);
            empresa = pDataIN;
            Console.WriteLine("Empresa de la sesion: " + Texto(empresa));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibir("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public int Generar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Recibir("Generar", (object)pDataIn);
            pDataOut = pDataIn;
            pStError = "";
            return pDataIn.Length;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Recibir("Progreso", (object)pDataIn);
            pDataOut = pDataIn;
            pStError = "";
            return pDataIn.Length;
        }
    }

    /// <summary>
    /// Mono ignores [ServiceKnownType], so each operation's serializer is given object[] itself.
    /// </summary>
    class SerializadorConArreglos : DataContractSerializerOperationBehavior
    {
        public SerializadorConArreglos(OperationDescription operacion) : base(operacion)
        {
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, knownTypes.Concat(new[] { typeof(object[]) }));
        }

        public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, knownTypes.Concat(new[] { typeof(object[]) }));
        }
    }

    /// <summary>
    /// Mono's own fault reply has no RelatesTo and no fault code, so a .NET client never sees it.
    /// This one has both.
    /// </summary>
    class ManejadorFallas : IErrorHandler, IServiceBehavior
    {
        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            MessageFault falla = MessageFault.CreateFault(new FaultCode("Sender"), new FaultReason(error.Message));
            fault = Message.CreateMessage(version, falla, "http://www.w3.org/2005/08/addressing/soap/fault");
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher despachador in serviceHostBase.ChannelDispatchers)
            {
                despachador.ErrorHandlers.Add(this);
            }
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            ServidorKBeDespb.Usuario = args[1];
            ServidorKBeDespb.Clave = args[2];
            string direccion = "net.tcp://127.0.0.1:" + args[0] + "/KBeDespbWCF";
            ServiceHost host = new ServiceHost(typeof(ServidorKBeDespb));
            ServiceEndpoint punto = host.AddServiceEndpoint(typeof(IKBeDespbWCF), new NetTcpBinding(SecurityMode.None), direccion);
            foreach (OperationDescription operacion in punto.Contract.Operations)
            {
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new SerializadorConArreglos(operacion));
            }
            host.Description.Behaviors.Add(new ManejadorFallas());
            host.Open();
            Console.WriteLine("Escuchando en " + direccion);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
