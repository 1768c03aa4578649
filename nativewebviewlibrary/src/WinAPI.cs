/*
 * Declares user32 and gdi32 entry points for showing, positioning, measuring and layering native
 * windows, along with the RECT and WINDOWPLACEMENT layouts they fill. GetScaleFactor derives a
 * display scale from the desktop device context's capabilities.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace nativewebviewlibrary
{
    public static class WinAPI
    {
		public const string User32 = "user32";
		public const string Kernel32 = "kernel32";
		private const string Gdi32 = "gdi32";


		/// <summary>
		/// ExactSpelling stops the marshaller from probing for A- or W-suffixed names, so the
		/// export must exist under exactly this name.
		/// </summary>
		[DllImport (WinAPI.User32, ExactSpelling = true)]
		public static extern bool ShowWindow (IntPtr hwnd, ShowWindowCommands nCmdShow);

		[DllImport (WinAPI.User32, ExactSpelling = true)]
		public static extern bool UpdateWindow (IntPtr hwnd);

		[DllImport (WinAPI.User32, ExactSpelling = true)]
		public static extern bool DestroyWindow (IntPtr hwnd);


		[DllImport (WinAPI.User32, ExactSpelling = true)]
		public static extern bool SetWindowPos (IntPtr hwnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, WindowPositionFlags flags);

		[DllImport (WinAPI.User32, ExactSpelling = true)]
		public static extern bool RegisterTouchWindow (IntPtr hwnd, TouchWindowFlags flags);
		
		/// <summary>
		/// Field order matches the Win32 RECT layout of four 32-bit ints.
		/// </summary>
		public struct Rect
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}
		
		[DllImport(WinAPI.User32, ExactSpelling = true)]
		public static extern IntPtr GetWindowRect(IntPtr hWnd, ref Rect rect);

		[DllImport(WinAPI.User32, ExactSpelling=true)]
		public static extern bool SetLayeredWindowAttributes (IntPtr hwnd, uint crKey, byte bAlpha, LayeredWindowAttributeFlag dwFlags);


		/// <summary>
		/// Win32 requires length to be set to the structure's size before GetWindowPlacement is
		/// called.
		/// </summary>
		[Serializable]
		public struct WINDOWPLACEMENT
		{
			public int length;
			public int flags;
			public int showCmd;
			public Point ptMinPosition;
			public Point ptMaxPosition;
			public System.Drawing.Rectangle rcNormalPosition;
		}
		
		[DllImport(WinAPI.User32)]
		public static extern int GetWindowLong(IntPtr hwnd, int nIndex);
		
		[DllImport(WinAPI.User32)]
		public static extern bool GetWindowPlacement(IntPtr hwnd, ref WINDOWPLACEMENT lpwndpl);


		[DllImport (WinAPI.Gdi32, ExactSpelling = true)]
		public static extern int GetDeviceCaps (IntPtr hdc, int nIndex);


		public static double GetScaleFactor ()
		{
			// A Graphics created for IntPtr.Zero refers to the desktop, which gives a screen-wide
			// device context.
			System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
			IntPtr desktop = graphics.GetHdc (); 

			// LOGPIXELSX = 88 // LOGPIXELSY = 90
			int LogicalScreenHeight = WinAPI.GetDeviceCaps (desktop, (int)DeviceCap.VERTRES); // 10
			int PhysicalScreenHeight = WinAPI.GetDeviceCaps (desktop, (int)DeviceCap.DESKTOPVERTRES); // 117
			double LogicalDPIRatio = WinAPI.GetDeviceCaps (desktop, 90) / 96.0;
            

			// The HDC must be released before the Graphics object is disposed.
			graphics.ReleaseHdc ();
			graphics.Dispose ();
            // Logical DPI measured against the 96 DPI baseline is checked first: 144 DPI gives
            // 1.5, which is returned as is.
            if (LogicalDPIRatio > 1)
            {
                return LogicalDPIRatio;
            }
            // Otherwise the ratio of physical to logical vertical resolution is used, so 2160 over
            // 1440 gives 1.5. When neither ratio exceeds 1 the result is 1, so the value is never
            // below 1.
            if (((double)PhysicalScreenHeight / (double)LogicalScreenHeight) > 1)
            {
                return ((double)PhysicalScreenHeight / (double)LogicalScreenHeight);
            }
            return 1;
		}

		}
}
