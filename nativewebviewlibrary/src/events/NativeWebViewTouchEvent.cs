/*
 * Formats tap payloads with the view id; localX and localY are always written as 0, and a null
 * view yields "{}".
 */
using System;
using Newtonsoft.Json.Linq;

namespace nativewebviewlibrary.events
{
    public class NativeWebViewTouchEvent
    {
        //
        //  WEBVIEW

        public const string TAP = "webview:touch:tap";

        public static string formatTouchForEvent(IWebView webView)
        {
            try
            {
                JObject json = new JObject();
                json["id"] = webView.identifier;
                json["localX"] = 0;
                json["localY"] = 0;
                return json.ToString();
            }
            catch (Exception) { }
            return "{}";
        }
    }
}
