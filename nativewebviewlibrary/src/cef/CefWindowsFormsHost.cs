/*
 * A WindowsFormsHost subclass that holds the Chromium control for CefWebView. Its static
 * constructor registers its own default style key, and WndProc passes each message to the base
 * host unchanged.
 */
using System;
using System.Windows;
using System.Windows.Forms.Integration;
using CefSharp.WinForms.Host;

namespace nativewebviewlibrary.cef
{
    public class CefWindowsFormsHost : WindowsFormsHost
    {


        static CefWindowsFormsHost()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CefWindowsFormsHost), new FrameworkPropertyMetadata(typeof(CefWindowsFormsHost)));
        }


        protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {

            return base.WndProc(hwnd, msg, wParam, lParam, ref handled);
        }
    }
}
