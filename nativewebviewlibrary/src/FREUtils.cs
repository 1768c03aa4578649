/*
 * Locates windows of the running process through user32 and WPF interop. Window handles are
 * gathered thread by thread with EnumThreadWindows and then matched by class name. getAIRHwnd
 * takes the process main window, and getAIRContentWindow walks from that handle to its HwndSource
 * and root WPF Window, returning null at whichever step fails. listWindows and listProcesses only
 * print diagnostics to the console.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows.Interop;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace nativewebviewlibrary
{
    class FREUtils
    {
        /// <summary>
        /// Import functions from user32 for locating a window and setting the text of a window
        /// </summary>
	    [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
	    static extern int GetClassName(IntPtr hWnd, System.Text.StringBuilder lpClassName, int nMaxCount);
	    [DllImport("user32.dll", SetLastError = true)]
	    static extern IntPtr FindWindowEx( IntPtr hwndParent, IntPtr hwndChildAfter, string className, string lpszWindow );
	    [DllImport( "user32.dll")]
	    static extern bool EnumThreadWindows(int dwThreadId, EnumDelegate lpfn, IntPtr lParam);
	    private delegate bool EnumDelegate(IntPtr hWnd, IntPtr lParam);
	    [DllImport("user32.dll")]
	    static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, [MarshalAs (UnmanagedType.LPStr)] string lParam);
	    /// <summary>
	    /// Win32 WM_SETTEXT message id, for use with the SendMessage import above.
	    /// </summary>
	    const uint WM_SETTEXT = 12;


        /// <summary>
        /// Core method that enumerates the window handles for a process
        /// </summary>
        /// <param name="process"></param>
        /// <returns></returns>
	    static private IEnumerable<IntPtr> EnumerateProcessWindowHandles( Process process )
	    {
	       	// The callback adds every handle and returns true so enumeration runs through all
	       	// windows of each thread. The list is filled synchronously before it is returned.
	       	List<IntPtr> handles = new List<IntPtr>();
	 
	        foreach (ProcessThread thread in process.Threads)
	            EnumThreadWindows(thread.Id,
	                (hWnd, lParam) => { handles.Add(hWnd); return true; }, IntPtr.Zero);
	 
	        return handles;
	    }

        /// <summary>
        /// Locates a window in a collection of windows given the window class name
        /// </summary>
        /// <param name="windows"></param>
        /// <param name="className"></param>
        /// <returns></returns>
	    static IntPtr GetWindowHandleByClassName( IEnumerable<IntPtr> windows, string className )
	    {
	    	foreach ( IntPtr fp in windows )
	    	{
				// Each window gets a fresh 256-character buffer; GetClassName truncates longer
				// class names, so the exact comparison below would then not match.
				System.Text.StringBuilder ClassName = new System.Text.StringBuilder(256);
				GetClassName( fp, ClassName, ClassName.Capacity );
				// Ordinal, case-sensitive comparison where the first match wins; IntPtr.Zero means
				// nothing matched or the sequence was empty.
				if ( ClassName.ToString() == className )
	    		{
	    			return fp;
	    		}
	    	}
	    	return IntPtr.Zero;
	    }

        /// <summary>
        /// UTIL: log all the windows in the current process to the console
        /// </summary>
        public static void listWindows()
        {
            Console.WriteLine("FREUtils::listWindows()");
            // MainWindowHandle is IntPtr.Zero when the process has no visible main window;
            // GetClassName then fills nothing and an empty name is printed.
            IntPtr fwp = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
            System.Text.StringBuilder ClassName = new System.Text.StringBuilder(256);
            GetClassName(fwp, ClassName, ClassName.Capacity);
            Console.WriteLine("\tMainWindowHandle: " + ClassName.ToString());

            var windows = EnumerateProcessWindowHandles(System.Diagnostics.Process.GetCurrentProcess());
            foreach (var window in windows)
            {
                System.Text.StringBuilder className = new System.Text.StringBuilder(256);
                GetClassName(window, className, className.Capacity);
                Console.WriteLine("\twindow: " + className.ToString());
            }
        }

		public static IntPtr getAIRHwnd()
		{
			return System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
		}

		public static Window getAIRContentWindow()
		{
            Console.WriteLine("FREUtils::getAIRContentWindow()");
            IntPtr fwp = getAIRHwnd();
			if ( fwp == IntPtr.Zero )
			{
				Console.WriteLine( "ERROR:: Could not get Hwnd" );
				return null;
			}
			
			// FromHwnd returns null unless the handle belongs to a WPF HwndSource, so a non-WPF
			// main window stops here.
			HwndSource hwndSource = HwndSource.FromHwnd( fwp );
			if ( hwndSource == null )
			{
				Console.WriteLine( "ERROR::Could not get HwndSource" );
				return null;
			}

            // The root visual may be something other than a Window, in which case the as-cast
            // yields null.
            Window w = hwndSource.RootVisual as Window;
			if ( w == null )
			{
				Console.WriteLine( "ERROR:: Could not get Window" );
				return null;
			}
			return w;
		}
		
		
		public static void listProcesses()
		{
			foreach (Process p  in System.Diagnostics.Process.GetProcesses())
			{
			    try
			    {
					// A process counts as .NET when it has loaded mscoree.dll, with each module
					// name compared case-insensitively.
					if (p.Modules.OfType<ProcessModule>().Any(m => m.ModuleName.Equals("mscoree.dll", StringComparison.OrdinalIgnoreCase)))
					{
						Console.WriteLine("{0} is a .NET process", p.ProcessName);
					}           
					else
					{
						Console.WriteLine("{0} is NOT a .NET process", p.ProcessName);
					}
			    }
			    catch (Exception e)
			    {
			    	// Reading another process's Modules can throw, for example without access
			    	// rights or across 32/64-bit boundaries; the message is printed and the loop
			    	// moves on.
			    	Console.WriteLine(e.Message);
			    }	
			}
		}
    }
}
