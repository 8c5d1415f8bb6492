/*
 * Exposes a session-based WCF application-server channel to COM clients. Each public method
 * forwards its arguments to the matching operation on com, first turning COM values such as DBNull
 * and untyped arrays into the object[] shapes the contract expects. Set_Appserver must run first
 * to create the channel, and ProgramLogin should follow it, because ProgramLogin records
 * g_data_in, which InicializaServer replays after rebuilding the channel. Server faults,
 * communication errors and timeouts reach the caller as COMException. Some methods instead
 * reconnect and retry once. Dispose closes the channel, or aborts it if it is faulted.
 */
using System;
using KactusDiscovery;
using System.ServiceModel;
using System.Runtime.InteropServices;

namespace KAcPaorgBD
{
   /// <summary>
   /// AutoDual exposes every public method of the class to COM, so the AS_ members of
   /// Midas.IAppServer are reachable alongside the IKAcPaorg members.
   /// </summary>
   [Guid("1FC344E9-D91F-41BD-9CF0-5989179150AC"), ProgId("KAcPaorgBD.KAcPaorg"), ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true)]
   public class KAcPaorg :IKAcPaorg, Midas.IAppServer,IDisposable
   {
      /// <summary>
      /// Appended to the exception type name when a call fails by timeout or, in some methods, by
      /// communication error. It asks the user to log in again because the idle time was exceeded.
      /// </summary>
      String Message="El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
      /// <summary>
      /// Session channel typed as the service contract; it is cast to IClientChannel to read State
      /// and to call Abort or Close.
      /// </summary>
      ServiceReference.IAppServerWcf com;
      /// <summary>
      /// Login input of the most recent ProgramLogin, replayed by InicializaServer after a
      /// reconnect.
      /// </summary>
      object g_data_in;
      /// <summary>
      /// Output and error text of the replayed login; only g_Txterror is read afterwards, as the
      /// message thrown when the replay fails.
      /// </summary>
      object g_data_out;
      string g_Txterror;
      /// <summary>
      /// Kept with g_service so InicializaServer can build a replacement channel with the same
      /// arguments.
      /// </summary>
      string g_server;
      string g_service;

      public KAcPaorg()
      {
      }

      /// <summary>
      /// Rebuilds the channel with the stored endpoint and repeats the last login, since the
      /// contract requires a session and a fresh channel starts without one. A nonzero login result
      /// throws a COMException carrying the server's error text, so the callers' retry runs only
      /// after a successful login.
      /// </summary>
      void InicializaServer()
      {
         Set_Appserver(g_server,g_service);
         if (this.ProgramLogin(g_data_in,out g_data_out,out g_Txterror)!=0)
            throw new COMException(g_Txterror);
      }

      /// <summary>
      /// Must be called before any other member, since all of them use com. Calling it again
      /// replaces the channel and drops the previous session. valueA is the app server (host:port)
      /// and valueB the service on it.
      /// </summary>
      public void Set_Appserver(string valueA, string valueB)
      {   
         g_server=valueA;
         g_service=valueB;
         // Abort tears the old channel down at once without a close exchange, which also works
         // when the channel is faulted.
         if (com != null)
            ((IClientChannel)com).Abort();
         com = new ServiceWrapper<ServiceReference.IAppServerWcf>(valueA,valueB).Channel;
      }

      public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
      {
         // FaultException derives from CommunicationException, so its clause must stay ahead of
         // that one; TimeoutException is caught separately from both.
         try
         {
            object rt=com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount,ref OwnerData);
            // A null result is returned as DBNull.Value so the COM caller receives a variant
            // rather than a null reference.
            if (rt == null)
               return DBNull.Value;
            return rt;
         }
         catch (FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (CommunicationException)
         {
            // Reconnects and retries once. If InicializaServer or the retry throws, that exception
            // leaves the method unwrapped, because sibling catch clauses do not cover code inside
            // a catch block.
            InicializaServer();
            object rt=com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount,ref OwnerData);
            if (rt == null)
               return DBNull.Value;
            return rt;

         }
         catch (TimeoutException ex)
         {
            // Not retried: the server may have applied the delta already.
            throw new COMException(ex.GetType().FullName + Message);
         }
         catch(Exception ex)
         {
            // Joins the type name and the message with no separator; for example,
            // "System.InvalidCastException" is followed directly by its message.
            throw new COMException(ex.GetType().FullName +ex.Message);
         }
      }

      public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
      {
         // The contract takes a string and an object[], so a null CommandText becomes empty and a
         // DBNull Params becomes "".
         if (CommandText == null)
            CommandText = "";
         if (Params is System.DBNull )
            Params = "";

         object[] obj_Params;
         // An array Params is sent as it is. Any other value, including the "" that stood for
         // DBNull, is wrapped in a one-element array; for example, 5 becomes [5].
         if (!(Params is System.DBNull) && Params is object[])
            obj_Params = (object[])Params;
         else
         {
            obj_Params = new object[1];
            obj_Params[0] = Params;
         }
         try
         {
            object objres= com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText,ref obj_Params, ref OwnerData);
            // The caller's Params always comes back as an empty string; whatever the server writes
            // into obj_Params is not copied back.
            Params="";
            return objres;

         }
         catch (FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (CommunicationException)
         {
            InicializaServer();
            object objres= com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref obj_Params,ref OwnerData);
            Params="";
            return objres;

         }
         catch (TimeoutException)
         {
               // Unlike AS_ApplyUpdates, a timeout here also reconnects and retries the read once,
               // with the same unwrapped escape on a second failure.
               InicializaServer();
               object objres= com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref obj_Params,ref OwnerData);
               Params="";
               return objres;
         }
         catch(Exception ex)
         {
            throw new COMException(ex.GetType().FullName +ex.Message);
         }
      }

      public object AS_DataRequest(string ProviderName, object Data)
      {
         object[] obj_Data;

         // Any value other than DBNull is cast straight to object[] before the try, so a non-array
         // Data reaches the caller as InvalidCastException rather than COMException. DBNull is
         // sent as [""].
         if (!(Data is System.DBNull ))
            obj_Data = (object[])Data;
         else
         {
            obj_Data = new object[1];
            obj_Data[0] = "";
         }
         try
         {
            return com.AS_DataRequest(ProviderName, obj_Data);

         }
         catch (FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (CommunicationException)
         {
            // The same single reconnect and retry as in AS_ApplyUpdates.
            InicializaServer();
            return com.AS_DataRequest(ProviderName, obj_Data);

         }
         catch (TimeoutException ex)
         {
            throw new COMException(ex.GetType().FullName + Message);
         }
         catch(Exception ex)
         {
            throw new COMException(ex.GetType().FullName +ex.Message);
         }
      }

      public object AS_GetProviderNames()
      {
         try
         {
            
            return com.AS_GetProviderNames();

         }
         catch (FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (CommunicationException)
         {
           // Even a call with no arguments reconnects and replays the login before retrying,
           // because the new channel has no session.
           InicializaServer();
            return com.AS_GetProviderNames(); 

         }
         catch (TimeoutException ex)
         {
            throw new COMException(ex.GetType().FullName + Message);
         }
         catch(Exception ex)
         {
            throw new COMException(ex.GetType().FullName +ex.Message);
         }
      }

      public object AS_GetParams(string ProviderName, ref object OwnerData)
      {
         try
         {
            
            // OwnerData goes by reference, so the value the server writes reaches the caller, on
            // the retry as well.
            return com.AS_GetParams(ProviderName,ref OwnerData);

         }
         catch (FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (CommunicationException)
         {
           InicializaServer();
            return com.AS_GetParams(ProviderName,ref OwnerData); 

         }
         catch (TimeoutException ex)
         {
            throw new COMException(ex.GetType().FullName + Message);
         }
         catch(Exception ex)
         {
            throw new COMException(ex.GetType().FullName +ex.Message);
         }
      }

      public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
      {
         try
         {
            return com.AS_RowRequest(ProviderName,Row,RequestType,ref OwnerData);

         }
         catch (FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (CommunicationException)
         {
            // The retry passes the same Row and the OwnerData already passed to the failed
            // attempt.
            InicializaServer();
            return com.AS_RowRequest(ProviderName,Row,RequestType,ref OwnerData);

         }
         catch (TimeoutException ex)
         {
            throw new COMException(ex.GetType().FullName + Message);
         }
         catch(Exception ex)
         {
            throw new COMException(ex.GetType().FullName +ex.Message);
         }
      }

      public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
      {
         try
         {
            com.AS_Execute(ProviderName, CommandText,ref Params,ref OwnerData);

         }
         catch (FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (CommunicationException ex)
         {
            // AS_Execute never reconnects; a communication failure reports the exception's own
            // message instead of the inactivity text.
            throw new COMException(ex.Message);
         }
         catch (TimeoutException ex)
         {
            throw new COMException(ex.GetType().FullName + Message);
         }
         catch(Exception ex)
         {
            throw new COMException(ex.GetType().FullName +ex.Message);
         }
      }

      public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
      {
         try
         {
            // Stored before the call, so InicializaServer can replay this login later even if this
            // attempt fails.
            g_data_in = p_data_in;
            // A value that is neither an object array nor null fails this cast inside the try and
            // reaches the caller through the last clause as a COMException.
            object[] data_in = (object[])p_data_in;
            object[] data_out;
            // The server's return code is passed through; InicializaServer treats anything but 0
            // as a failed login.
            int i = com.ProgramLogin(data_in,out data_out, out p_txtError);
            p_data_out = data_out;
            return i;

         }
         catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                if (((IClientChannel)com).State != CommunicationState.Opened)
                {
                    throw new System.Runtime.InteropServices.COMException(ex.Message);
                }
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                // A timeout is not thrown. It returns -1, a failed login, with the timeout text in
                // p_txtError and 0 in p_data_out.
                p_data_out = 0;
                p_txtError = ex.Message;
                return -1;
            }
            catch(Exception ex)
            {
                throw new COMException(ex.Message);
            }
      }//ProgramLogin

      public int Generic(object pDataIN, out object pDataOUT)
      {
         object[] data_in;
         // DBNull is sent as [""]; any other value is cast before the try, so a non-array raises
         // InvalidCastException unwrapped.
         if (pDataIN is System.DBNull)
         {
            data_in = new object[1];
            data_in[0] = "";
         }
         else
            data_in = (object[])pDataIN;
         try
         {
            object[] data_out;
            int i=com.Generic(data_in, out data_out);
            pDataOUT=data_out;
            return i;
         }
         catch (FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (CommunicationException ex)
         {
            // Generic does not reconnect; a dropped channel is reported as the type name followed
            // directly by the inactivity text.
            throw new COMException(ex.GetType().FullName + Message);
         }
         catch (TimeoutException ex)
         {
            throw new COMException(ex.GetType().FullName + Message);
         }
         catch (Exception ex)
         {
            throw new COMException(ex.GetType().FullName + ex.Message);
         }
      }//

      public DateTime BuscarFechaServidor()
      {
         try
         {
            return com.BuscarFechaServidor();
         }
         catch (FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (CommunicationException ex)
         {
            // No reconnect here; two spaces separate the type name from the inactivity text, a
            // format shared by the methods below.
            throw new COMException(ex.GetType().FullName + "  " + Message);
         }
         catch (TimeoutException ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + Message);
         }
         catch (Exception ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
         }
      }//

      public void ActualizarSalidas(string pStCodProg)
      {
         try
         {
            // Sends only the program code; failures are reported and never retried.
            com.ActualizarSalidas(pStCodProg);
         }
         catch (FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (CommunicationException ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + Message);
         }
         catch (TimeoutException ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + Message);
         }
         catch (Exception ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
         }
      }//

      public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua , out object pDataOUT)
      {
         try
         {
            // This cast is inside the try, so a non-array argument reaches the caller as a
            // COMException whose text names InvalidCastException.
            object[] a_pArrPrograma = (object[])pArrPrograma;
            object[] o_pDataOUT;
            com.BuscarPathProgramaArreglo(a_pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out o_pDataOUT);
            // The server's array is handed back unchanged; when any step throws, the caller gets
            // the exception and no out value.
            pDataOUT = o_pDataOUT;        
         }
         catch (FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (CommunicationException ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + Message);
         }
         catch (TimeoutException ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + Message);
         }
         catch (Exception ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
         }
      }//

      public int GenerarRMT(object pDataIN)
      {
         try
         {
            object[] data_in = (object[])pDataIN;
            // The server's integer result is returned unchanged, with no reconnect on failure.
            return com.GenerarRMT(data_in);
         }
         catch (FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (CommunicationException ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + Message);
         }
         catch (TimeoutException ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + Message);
         }
         catch (Exception ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
         }
      }//

			public void AsignaEmpresa(object pDataIN)
			{
				try
				{
					// As in GenerarRMT, the cast and the call share one try, and failures are
					// reported but never retried.
					object[] a_objEnviar = (object[])pDataIN;
					com.AsignaEmpresa(a_objEnviar);
				}
				catch (FaultException ex)
				{
					throw new COMException(ex.Message);
				}
				catch (CommunicationException ex)
				{
					throw new COMException(ex.GetType().FullName + "  " + Message);
				}
				catch (TimeoutException ex)
				{
					throw new COMException(ex.GetType().FullName + "  " + Message);
				}
				catch (Exception ex)
				{
					throw new COMException(ex.GetType().FullName + "  " + ex.Message);
				}
			}//

      public int EjecutarSQL(object pDataIN, out object pDataOUT , out string pStError)
      {
         object[] data_in;
         object[] data_out;
         int i;
         try
         {
            data_in = (object[])pDataIN;
            i = com.EjecutarSQL(data_in , out data_out , out pStError);
            pDataOUT = data_out;
            return i;
         }
         catch (FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (CommunicationException)
         {
            // Both communication errors and timeouts reconnect, replay the login and run the
            // request once more; a second failure escapes unwrapped.
            InicializaServer();

            // The cast is repeated because C# does not treat data_in as definitely assigned inside
            // a catch block, even though the try assigned it.
            data_in = (object[])pDataIN;
            i = com.EjecutarSQL(data_in , out data_out , out pStError);
            pDataOUT = data_out;
            return i;
         }
         catch (TimeoutException)
         {
            InicializaServer();

            data_in = (object[])pDataIN;
            i = com.EjecutarSQL(data_in , out data_out , out pStError);
            pDataOUT = data_out;
            return i;
         }
         catch (Exception ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
         }
      }//

      void OnChannelFaulted(object sender, EventArgs e)
      {
      }
      
      public void Dispose()
      {
         // Nothing is done when Set_Appserver was never called and com is still null.
         if (com != null)
         {
            // A faulted channel cannot be closed gracefully, so it is aborted; a channel in any
            // other state is closed.
            if (((IClientChannel)com).State == CommunicationState.Faulted)
            {
               ((IClientChannel)com).Abort();
            }
            else
            {
               ((IClientChannel)com).Close();            
            }
         }
      }
   }
}
