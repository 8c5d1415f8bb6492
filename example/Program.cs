using System;
using KAcPaorgBD;

namespace Example
{
   /// <summary>
   /// Plays the legacy payroll client's part, since there is no COM here:
   /// Example.exe SERVER SERVICE USER PASSWORD SQL
   /// </summary>
   class Program
   {
      static int Main(string[] args)
      {
         KAcPaorg server = new KAcPaorg();
         server.Set_Appserver(args[0], args[1]);
         object dataOut;
         string error;
         int result = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
         Console.WriteLine("ProgramLogin: " + result + " " + error);
         if (result != 0)
            return result;
         Console.WriteLine("AS_GetProviderNames: " + server.AS_GetProviderNames());
         Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
         result = server.EjecutarSQL(new object[] { args[4] }, out dataOut, out error);
         Console.WriteLine("EjecutarSQL: " + result + " " + string.Join(", ", (object[])dataOut) + " " + error);
         server.Dispose();
         return 0;
      }
   }
}
