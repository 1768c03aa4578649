/*
 * Platform-wide settings passed to initialisePlatform. The user agent starts empty, and the
 * Windows options are created in the constructor, so they are not null after construction.
 */
using nativewebviewlibrary.platform;

namespace nativewebviewlibrary
{
    public class NativeWebViewOptions 
    {
        private static string TAG = "WebViewOptions";

        public WindowsOptions windows;
        public string userAgent;

        public NativeWebViewOptions()
        {
            windows = new WindowsOptions();
            userAgent = "";
        }

        public override string ToString()
        {
            return string.Format("[ userAgent: {0}, windows: {1}]", userAgent, windows.ToString());
        }
    }

}
