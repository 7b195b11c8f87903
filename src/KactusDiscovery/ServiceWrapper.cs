using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of the contract T to the application server at host valueA, port valueB,
    /// over net.tcp, whose session the contract requires. The service is named after the contract
    /// less its leading I, for example net.tcp://127.0.0.1:8090/KBeDespbWCF.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            string direccion = "net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name.Substring(1);
            ChannelFactory<T> fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(direccion));
            Channel = fabrica.CreateChannel();
        }
    }
}
