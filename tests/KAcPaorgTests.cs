using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Reflection;
using System.Text;
using System.Net.Sockets;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KAcPaorgBD;
using Xunit;

namespace Tests
{
   /// <summary>
   /// Each test hosts the app server's stand-in on its own loopback port and joins KAcPaorg to it
   /// as the legacy client does: Set_Appserver, then ProgramLogin. What the stand-in prints of
   /// each call it gets is kept in output.
   /// </summary>
   public class KAcPaorgTests : IDisposable
   {
      static readonly string[] providers = { "Empleados", "Nomina" };
      readonly int port;
      ServiceHost host;
      readonly HeldWriter output = new HeldWriter();
      readonly KAcPaorg client = new KAcPaorg();

      public KAcPaorgTests()
      {
         // Port 0 makes the system pick a free port; the listener is stopped again so the host can
         // bind that port.
         TcpListener free = new TcpListener(IPAddress.Loopback, 0);
         free.Start();
         port = ((IPEndPoint)free.LocalEndpoint).Port;
         free.Stop();
         Console.SetOut(output);
         host = AppServer.Service.Start(port, providers);
         // The client is pointed at the host but not logged in, so
         // ErrorsReachTheCallerAsComException can try a call before any login.
         client.Set_Appserver("localhost:" + port, "KAcPaorgWCF");
      }

      public void Dispose()
      {
         client.Dispose();
         host.Abort();
      }

      /// <summary>
      /// Keeps what the stand-in prints. When Hold is set, the stand-in's next call is held that
      /// long after it has been printed, that is after the server has taken it.
      /// </summary>
      class HeldWriter : StringWriter
      {
         /// <summary>
         /// Milliseconds to sleep after the next line is written; it is reset to 0 there, so only
         /// one call is held.
         /// </summary>
         public int Hold;

         public override void WriteLine(string value)
         {
            base.WriteLine(value);
            // The sleep comes after the line is written, so a call the client has already given up
            // on still shows in output. The server's reply is delayed by the same amount.
            Thread.Sleep(Hold);
            Hold = 0;
         }
      }

      /// <summary>
      /// Makes the client's channel give up on a call after one second, while the stand-in holds
      /// its next call for two.
      /// </summary>
      void HoldNextCall()
      {
         // Reads KAcPaorg's private instance field named com; these tests depend on it holding the
         // channel, which is cast to IContextChannel to shorten its timeout.
         object com = typeof(KAcPaorg).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
         ((IContextChannel)com).OperationTimeout = TimeSpan.FromSeconds(1);
         // The 2000 ms hold is longer than the 1 s timeout, so the server takes the call but the
         // client stops waiting before the reply arrives.
         output.Hold = 2000;
      }

      int Login(string user, out object dataOut, out string error)
      {
         return client.ProgramLogin(new object[] { user, "secret" }, out dataOut, out error);
      }

      void Login()
      {
         object dataOut;
         string error;
         Assert.Equal(0, Login("ana", out dataOut, out error));
      }

      /// <summary>
      /// Stops the host and starts it again on the same port, which drops the client's session.
      /// </summary>
      void DropSession()
      {
         host.Abort();
         host = AppServer.Service.Start(port, providers);
      }

      [Fact]
      public void LoginBelongsToTheSessionOfTheChannel()
      {
         Login();
         KAcPaorg other = new KAcPaorg();
         other.Set_Appserver("localhost:" + port, "KAcPaorgWCF");
         Assert.Throws<COMException>(() => other.BuscarFechaServidor());
         other.Dispose();
         client.BuscarFechaServidor();
      }

      [Fact]
      public void LoginGivesTheServersAnswer()
      {
         object dataOut;
         string error;
         Assert.Equal(0, Login("ana", out dataOut, out error));
         Assert.Equal(new object[] { "ana" }, (object[])dataOut);
         Assert.Equal("", error);
         Assert.Equal(1, Login("", out dataOut, out error));
         Assert.Equal("Login refused: no user", error);
         HoldNextCall();
         // A login that times out is expected to give a nonzero result, not to throw.
         Assert.NotEqual(0, Login("ana", out dataOut, out error));
      }

      [Fact]
      public void ReadsAProvidersData()
      {
         Login();
         int recsOut;
         object prms = DBNull.Value;
         object owner = "o";
         object packet = client.AS_GetRecords("Empleados", 5, out recsOut, 0, null, ref prms, ref owner);
         Assert.Equal("AS_GetRecords('Empleados', 5, 0, '', {''}, 'o')", Encoding.UTF8.GetString((byte[])packet));
         Assert.Equal(5, recsOut);
         Assert.Equal("", prms);
         Assert.Equal("AS_GetParams('Empleados', 'o')", client.AS_GetParams("Empleados", ref owner));
         Assert.Equal("AS_RowRequest('Empleados', 'r1', 2, 'o')", client.AS_RowRequest("Empleados", "r1", 2, ref owner));
      }

      [Fact]
      public void GetRecordsWrapsOneValueAndSendsAnArrayAsItIs()
      {
         Login();
         int recsOut;
         object owner = null;
         object prms = "x";
         object packet = client.AS_GetRecords("Empleados", 1, out recsOut, 0, "SELECT", ref prms, ref owner);
         // owner is null, so the call text ends in ", )". The single value "x" arrives wrapped as
         // {'x'}, while the array sent next arrives unchanged as {'a', 2}.
         Assert.Equal("AS_GetRecords('Empleados', 1, 0, 'SELECT', {'x'}, )", Encoding.UTF8.GetString((byte[])packet));
         prms = new object[] { "a", 2 };
         packet = client.AS_GetRecords("Empleados", 1, out recsOut, 0, "SELECT", ref prms, ref owner);
         Assert.Equal("AS_GetRecords('Empleados', 1, 0, 'SELECT', {'a', 2}, )", Encoding.UTF8.GetString((byte[])packet));
         Assert.Equal("", prms);
      }

      [Fact]
      public void ListsTheProviders()
      {
         Login();
         Assert.Equal("Empleados,Nomina", client.AS_GetProviderNames());
      }

      [Fact]
      public void SendsADataRequest()
      {
         Login();
         // DBNull is sent as {''}, the same as for AS_GetRecords' params.
         Assert.Equal("AS_DataRequest('Empleados', {''})", client.AS_DataRequest("Empleados", DBNull.Value));
         Assert.Equal("AS_DataRequest('Empleados', {'d'})", client.AS_DataRequest("Empleados", new object[] { "d" }));
      }

      [Fact]
      public void SavesChanges()
      {
         Login();
         int errorCount = -1;
         object owner = "o";
         Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("Empleados", "delta", 0, out errorCount, ref owner));
         Assert.Equal(0, errorCount);
         HoldNextCall();
         COMException ex = Assert.Throws<COMException>(() => client.AS_ApplyUpdates("Empleados", "delta", 0, out errorCount, ref owner));
         Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);
         // Splitting on the name gives one more piece than there are matches, so 2 means the
         // timed-out call reached the server once and was not sent again.
         Assert.Equal(2, output.ToString().Split(new[] { "AS_ApplyUpdates" }, StringSplitOptions.None).Length - 1);
      }

      [Fact]
      public void ExecutesAProviderCommand()
      {
         Login();
         object prms = "p";
         object owner = "o";
         client.AS_Execute("Empleados", "BORRAR", ref prms, ref owner);
         Assert.Equal("AS_Execute('Empleados', 'BORRAR', 'p', 'o')", prms);
         Assert.Equal("Empleados", owner);
      }

      [Fact]
      public void RunsSqlOnTheServer()
      {
         Login();
         object dataOut;
         string error;
         Assert.Equal(1, client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
         Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
         Assert.Equal("", error);
      }

      [Fact]
      public void MakesAGenericCall()
      {
         Login();
         object dataOut;
         Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
         Assert.Equal(new object[] { "" }, (object[])dataOut);
         Assert.Equal(2, client.Generic(new object[] { "a", 3 }, out dataOut));
         Assert.Equal(new object[] { "a", 3 }, (object[])dataOut);
      }

      [Fact]
      public void GivesTheServersDate()
      {
         Login();
         Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
      }

      [Fact]
      public void RecordsAProgramsExit()
      {
         Login();
         client.ActualizarSalidas("NOM01");
         Assert.Contains("ActualizarSalidas('NOM01')", output.ToString());
      }

      [Fact]
      public void LooksUpProgramPaths()
      {
         Login();
         object dataOut;
         client.BuscarPathProgramaArreglo(new object[] { "NOM01" }, "p", "A", "ana", out dataOut);
         Assert.Equal(new object[] { "ana/A/NOM01?p" }, (object[])dataOut);
      }

      [Fact]
      public void GeneratesAnRmt()
      {
         Login();
         Assert.Equal(2, client.GenerarRMT(new object[] { "2026", "12" }));
      }

      [Fact]
      public void SetsTheCompany()
      {
         Login();
         client.AsignaEmpresa(new object[] { "E1" });
         Assert.Contains("AsignaEmpresa({'E1'})", output.ToString());
      }

      [Fact]
      public void DroppedSessionIsRecoveredAndTheCallRetried()
      {
         Login();
         DropSession();
         int recsOut;
         object prms = DBNull.Value;
         object owner = null;
         client.AS_GetRecords("Empleados", 3, out recsOut, 0, "SELECT", ref prms, ref owner);
         Assert.Equal(3, recsOut);
         DropSession();
         object dataOut;
         string error;
         Assert.Equal(1, client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
         Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
         // Three logins are expected: the first one, then one after each dropped session before
         // the call is retried.
         Assert.Equal(3, output.ToString().Split(new[] { "ProgramLogin({'ana', 'secret'})" }, StringSplitOptions.None).Length - 1);
      }

      [Fact]
      public void ErrorsReachTheCallerAsComException()
      {
         COMException ex = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
         Assert.Equal("BuscarFechaServidor: the session has not logged in", ex.Message);
         Login();
         DropSession();
         object dataOut;
         ex = Assert.Throws<COMException>(() => client.Generic(new object[] { "x" }, out dataOut));
         // After a drop, Generic is expected to fail with the same message as a timeout instead of
         // being retried.
         Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);
         object prms = "p";
         object owner = null;
         Assert.Throws<COMException>(() => client.AS_Execute("Empleados", "BORRAR", ref prms, ref owner));
      }

      /// <summary>
      /// Under Mono a channel stays Opened after its session drops, so the last Dispose here takes
      /// the Close branch; on .NET Framework the channel is Faulted and Dispose aborts it.
      /// </summary>
      [Fact]
      public void DisposeClosesTheChannelAndLeavesABrokenOneWithoutThrowing()
      {
         // Disposing a client that was never given an app server must not throw.
         new KAcPaorg().Dispose();
         Login();
         client.Dispose();
         Assert.Throws<COMException>(() => client.BuscarFechaServidor());
         // After Dispose, calls fail until Set_Appserver is called again and the client logs in.
         client.Set_Appserver("localhost:" + port, "KAcPaorgWCF");
         Login();
         DropSession();
         object dataOut;
         Assert.Throws<COMException>(() => client.Generic(new object[] { "x" }, out dataOut));
         // This test has no assert here: it only fails if Dispose throws on the channel whose
         // session was dropped.
         client.Dispose();
      }
   }
}
