/*
 * Event codes and JSON payload builders for messages sent through the extension context. Each
 * builder fills a Newtonsoft JObject and returns its text, falling back to the literal "{}" on any
 * exception. The first five builders add id only when a view is given. The error and JavaScript
 * builders read the identifier unconditionally, so a null view yields "{}" there.
 */
using Newtonsoft.Json.Linq;
using System;

namespace nativewebviewlibrary.events
{
    public class NativeWebViewEvent
    {
        //
        //  WEBVIEW
        public const string INITIALISED = "initialised";
        public const string LOCATION_CHANGE = "locationChange";
        public const string LOCATION_CHANGING = "locationChanging";
        public const string ERROR = "error";
        public const string COMPLETE = "complete";
        public const string JAVASCRIPT_RESPONSE = "javascriptResponse";
        public const string JAVASCRIPT_MESSAGE = "javascriptMessage";
        public const string DRAWVIEWPORT_COMPLETE = "drawViewportComplete";
        public const string LINK_BLOCKED = "linkBlocked";


        /// <summary>
        /// Builds a payload carrying only the view id, or an empty object when no view is given.
        /// </summary>
        public static string formatWebViewForEvent(IWebView webView)
        {
            try
            {
                JObject json = new JObject();
                // JObject.ToString uses indented formatting, so payloads are multi-line JSON text.
                if (webView != null) { json["id"] = webView.identifier; }
                return json.ToString();
            }
            catch (Exception) {}
            return "{}";
        }

        public static string formatWebViewForSuccessEvent(IWebView webView, Boolean success)
        {
            try
            {
                JObject json = new JObject();
                if (webView != null) { json["id"] = webView.identifier; }
                // With no view, as in initialisePlatform's call, the result holds only the success
                // flag, for example {"success": true}.
                json["success"] = success;
                return json.ToString();
            }
            catch (Exception) { }
            return "{}";
        }

        public static string formatWebViewForLocationChangingEvent(IWebView webView, String currentUrl, String requestUrl, String uuid)
        {
            try
            {
                JObject json = new JObject();
                if (webView != null) { json["id"] = webView.identifier; }
                json["currentURL"] = currentUrl;
                json["requestURL"] = requestUrl;
                json["uuid"] = uuid;
                return json.ToString();
            }
            catch (Exception) { }
            return "{}";
        }

        public static string formatWebViewForLocationChangeEvent(IWebView webView, String url)
        {
            try
            {
                JObject json = new JObject();
                if (webView != null) { json["id"] = webView.identifier; }
                // Same shape as the complete payload: id plus requestURL.
                json["requestURL"] = url;
                return json.ToString();
            }
            catch (Exception) { }
            return "{}";
        }

        public static string formatWebViewForCompleteEvent(IWebView webView, String url)
        {
            try
            {
                JObject json = new JObject();
                if (webView != null) { json["id"] = webView.identifier; }
                json["requestURL"] = url;
                return json.ToString();
            }
            catch (Exception) { }
            return "{}";
        }

        public static string formatWebViewForErrorEvent(IWebView webView, int errorCode, string message)
        {
            try
            {
                JObject json = new JObject();
                // A null webView throws on this read, and the caller receives "{}".
                json["id"] = webView.identifier;
                json["errorCode"] = errorCode;
                // Uses the ERROR constant as the key, so the message field is named error.
                json[ERROR] = message;
                return json.ToString();
            }
            catch (Exception) { }
            return "{}";
        }


        public static string formatWebViewForJavascriptResponse(IWebView webView, string value)
        {
            try
            {
                JObject json = new JObject();
                json["id"] = webView.identifier;
                // The response is stored as a JSON string, whatever JavaScript type produced it.
                json["response"] = value;
                return json.ToString();
            }
            catch (Exception) { }
            return "{}";
        }

        public static string formatWebViewForJavascriptMessage(IWebView webView, string value)
        {
            try
            {
                JObject json = new JObject();
                json["id"] = webView.identifier;
                // Same id-plus-text shape as the response payload, under the key message.
                json["message"] = value;
                return json.ToString();
            }
            catch (Exception) { }
            return "{}";
        }
    }
}
