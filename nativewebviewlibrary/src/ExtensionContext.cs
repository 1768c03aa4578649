using FREInterface;
using System;

namespace nativewebviewlibrary
{
    /// <summary>
    /// Routes log and event strings back to the AIR host through the native context handle.
    /// </summary>
    public class ExtensionContext : IExtensionContext
    {
		private static string TAG = "ExtensionContext";
        
        private IntPtr _context;

        public static FREContextWrapper _wrapper = new FREContextWrapper();

		public static String ID = "com.garmetia.NativeWebView";
		
		
		/// <summary>
		/// Sets the ane context wrapper and context
		/// </summary>
		public void setContext( IntPtr context )
		{
			_context = context;
		}
		

		private static string LOG_EVENT_CODE = "extension:log";
		private static string LOG_NAME = "Application";
		
		/// <summary>
		/// Log through AIR status and console
		/// </summary>
		/// <param name="TAG"> - A tag on the log messages to easily filter</param>
		/// <param name="message"> - The message to log</param>
		public void log( string TAG, string message )
		{
			try 
			{
				// Dispatch comes before the console write, so a failing dispatch also skips the
				// console line; the empty catch keeps logging from ever throwing to the caller.
				_wrapper.dispatchEvent( _context, LOG_EVENT_CODE, TAG + "::" + message );
				System.Console.WriteLine( TAG + "::" + message );
			}
            catch (Exception)
            {
            }
		}
		
		public void dispatchEvent( string code, string data )
		{
			// Unlike log, this does not catch, so a failed dispatch reaches the caller.
			_wrapper.dispatchEvent( _context, code, data );
		}
		
		public void handleException(Exception e)
		{
			// Reports the message both as a log line and as an "extension:error" event; any
			// failure while reporting is swallowed.
			try {
				log("ERROR", e.Message);
				dispatchEvent("extension:error", e.Message );
			}
			catch
			{
			}
		}
		
        /// <summary>
        /// Simple logger function we can use to log before an ane context is valid
        /// </summary>
        /// <param name="TAG"></param>
        /// <param name="message"></param>
        public static void LOG(String TAG, String message)
        {
			try
			{
            	System.Console.WriteLine(TAG + "::" + message);
			}
			catch(Exception)
			{}
        }


		
		public IntPtr getHwnd()
		{
			// Uses the process main window, not a handle passed in by the host.
			return FREUtils.getAIRHwnd();
		}
    }
}
