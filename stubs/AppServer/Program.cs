// Stand-in for the app server, the host program at the other end of ServiceReference.IAppServerWcf.
// It is not the real server: it answers each call from its input, so that KAcPaorg's code can run.
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.ServiceModel;
using KAcPaorgBD.ServiceReference;

namespace AppServer
{
   /// <summary>
   /// One instance per session, so the login state belongs to the session.
   /// </summary>
   [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
   public class Service : IAppServerWcf
   {
      static string[] providers;
      string user;

      public static ServiceHost Start(int port, string[] providerNames)
      {
         providers = providerNames;
         ServiceHost host = new ServiceHost(typeof(Service));
         host.AddServiceEndpoint(typeof(IAppServerWcf), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KAcPaorgWCF");
         host.Open();
         return host;
      }

      static void Main(string[] args)
      {
         Start(int.Parse(args[0]), args.Skip(1).ToArray());
         Console.WriteLine("Listening on port " + args[0]);
         Thread.Sleep(Timeout.Infinite);
      }

      static string Text(object value)
      {
         object[] list = value as object[];
         if (list != null)
            return "{" + string.Join(", ", list.Select(Text)) + "}";
         return value is string ? "'" + value + "'" : Convert.ToString(value);
      }

      /// <summary>
      /// Prints the call with its arguments and returns that text, which most answers are made
      /// from. A session that has not logged in is refused.
      /// </summary>
      string Call(string name, params object[] args)
      {
         string call = name + "(" + string.Join(", ", args.Select(Text)) + ")";
         Console.WriteLine(call);
         if (user == null && name != "ProgramLogin")
            throw new FaultException(name + ": the session has not logged in");
         return call;
      }

      public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
      {
         Call("ProgramLogin", (object)pDataIN);
         string name = Convert.ToString(pDataIN[0]);
         pDataOUT = new object[] { name };
         if (name == "")
         {
            pStError = "Login refused: no user";
            return 1;
         }
         user = name;
         pStError = "";
         return 0;
      }

      public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
      {
         Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
         ErrorCount = 0;
         return null;
      }

      public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
      {
         RecsOut = Count;
         return Encoding.UTF8.GetBytes(Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData));
      }

      public object AS_DataRequest(string ProviderName, object[] Data)
      {
         return Call("AS_DataRequest", ProviderName, Data);
      }

      public object AS_GetProviderNames()
      {
         Call("AS_GetProviderNames");
         return string.Join(",", providers);
      }

      public object AS_GetParams(string ProviderName, ref object OwnerData)
      {
         return Call("AS_GetParams", ProviderName, OwnerData);
      }

      public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
      {
         return Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
      }

      public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
      {
         Params = Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
         OwnerData = ProviderName;
      }

      public int Generic(object[] pDataIN, out object[] pDataOUT)
      {
         Call("Generic", (object)pDataIN);
         pDataOUT = pDataIN;
         return pDataIN.Length;
      }

      public DateTime BuscarFechaServidor()
      {
         Call("BuscarFechaServidor");
         return DateTime.Now;
      }

      public void ActualizarSalidas(string pStCodProg)
      {
         Call("ActualizarSalidas", pStCodProg);
      }

      public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
      {
         Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
         pDataOUT = pArrPrograma.Select(p => (object)(pStCodUsua + "/" + pStTipUsua + "/" + p + "?" + pStParams)).ToArray();
      }

      public int GenerarRMT(object[] pDataIN)
      {
         Call("GenerarRMT", (object)pDataIN);
         return pDataIN.Length;
      }

      public void AsignaEmpresa(object[] pDataIN)
      {
         Call("AsignaEmpresa", (object)pDataIN);
      }

      public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
      {
         Call("EjecutarSQL", (object)pDataIN);
         pDataOUT = pDataIN;
         pStError = "";
         return pDataIN.Length;
      }
   }
}
