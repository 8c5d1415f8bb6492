using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KAcPaorgBD;
using Xunit;

namespace Tests
{
   /// <summary>
   /// Each test hosts the app server's stand-in on its own loopback port and joins KAcPaorg to it
   /// as the legacy client does: Set_Appserver, then ProgramLogin.
   /// </summary>
   public class KAcPaorgTests : IDisposable
   {
      readonly int port;
      ServiceHost host;
      readonly KAcPaorg client = new KAcPaorg();

      public KAcPaorgTests()
      {
         TcpListener free = new TcpListener(IPAddress.Loopback, 0);
         free.Start();
         port = ((IPEndPoint)free.LocalEndpoint).Port;
         free.Stop();
         host = AppServer.Service.Start(port, new[] { "Empleados", "Nomina" });
         client.Set_Appserver("localhost:" + port, "KAcPaorgWCF");
      }

      public void Dispose()
      {
         client.Dispose();
         host.Abort();
      }

      int Login(string user, out object dataOut, out string error)
      {
         return client.ProgramLogin(new object[] { user, "secret" }, out dataOut, out error);
      }

      [Fact]
      public void LoginKeepsTheSessionForLaterCalls()
      {
         object dataOut;
         string error;
         Assert.Equal(0, Login("ana", out dataOut, out error));
         Assert.Equal(new object[] { "ana" }, (object[])dataOut);
         Assert.Equal("", error);
         Assert.Equal("Empleados,Nomina", client.AS_GetProviderNames());
      }

      [Fact]
      public void RefusedLoginGivesItsCodeAndText()
      {
         object dataOut;
         string error;
         Assert.Equal(1, Login("", out dataOut, out error));
         Assert.Equal("Login refused: no user", error);
      }

      /// <summary>
      /// Stops the host and starts it again on the same port, which drops the client's session.
      /// </summary>
      void DropSession()
      {
         host.Abort();
         host = AppServer.Service.Start(port, new[] { "Empleados", "Nomina" });
      }

      [Fact]
      public void ErrorsReachTheCallerAsComException()
      {
         COMException ex = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
         Assert.Equal("BuscarFechaServidor: the session has not logged in", ex.Message);
         object dataOut;
         string error;
         Login("ana", out dataOut, out error);
         DropSession();
         ex = Assert.Throws<COMException>(() => client.Generic(new object[] { "x" }, out dataOut));
         Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);
      }
   }
}
