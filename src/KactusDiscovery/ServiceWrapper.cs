using System.ServiceModel;

namespace KactusDiscovery
{
   /// <summary>
   /// Opens a session channel of contract T to service on the app server at server (host:port),
   /// at net.tcp://server/service.
   /// </summary>
   public class ServiceWrapper<T>
   {
      public T Channel;

      public ServiceWrapper(string server, string service)
      {
         NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
         ChannelFactory<T> factory = new ChannelFactory<T>(binding, new EndpointAddress("net.tcp://" + server + "/" + service));
         Channel = factory.CreateChannel();
      }
   }
}
