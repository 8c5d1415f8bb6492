using System.ServiceModel;

namespace KactusDiscovery
{
   /// <summary>
   /// Opens a session channel of contract T to the service valueB on the app server valueA
   /// (host:port), at net.tcp://valueA/valueB.
   /// </summary>
   public class ServiceWrapper<T>
   {
      public T Channel;

      public ServiceWrapper(string valueA, string valueB)
      {
         NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
         ChannelFactory<T> factory = new ChannelFactory<T>(binding, new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
         Channel = factory.CreateChannel();
      }
   }
}
