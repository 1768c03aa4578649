/*
 * String modes compared in CefLifeSpanHandler.OnBeforePopup to decide how links that open new
 * windows are handled.
 */
namespace nativewebviewlibrary
{
    public class LinkTargetAction
    {
        public const string DEFAULT = "default";

        public const string SYSTEM_BROWSER = "systemBrowser";

        public const string CURRENT_WEBVIEW = "currentWebView";

        public const string BLOCK = "block";
    }
}
