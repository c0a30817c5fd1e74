// Stand-in for the application server: hosts AppServerService on net.tcp until it is stopped.
using System;
using System.ServiceModel;
using System.Threading;
using KNmCarntBD.ServiceReference;

namespace AppServer
{
    public class Program
    {
        /// <summary>
        /// Opens the service at net.tcp://{servidor}/{servicio}, servidor as host:port.
        /// </summary>
        public static ServiceHost Abrir(String servidor, String servicio)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None)
                , "net.tcp://" + servidor + "/" + servicio);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Abrir(args.Length > 0 ? args[0] : "127.0.0.1:8523", args.Length > 1 ? args[1] : "AppServer");
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }//Program
}//AppServer
