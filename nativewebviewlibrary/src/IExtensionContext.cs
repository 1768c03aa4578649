using System;

namespace nativewebviewlibrary
{
    /// <summary>
    /// What the controller, the cookie manager and the web views need from the extension context.
    /// </summary>
    public interface IExtensionContext
    {
        void log(string TAG, string message);

        void dispatchEvent(string code, string data);

        void handleException(Exception e);

        IntPtr getHwnd();
    }
}
