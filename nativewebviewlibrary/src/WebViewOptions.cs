/*
 * Per-view settings. The constructor turns the WebKit preference on and sets
 * LinkTargetAction.DEFAULT and CachePolicy.LOAD_DEFAULT; every other field keeps its C# default of
 * false, 0 or null.
 */
using System;

namespace nativewebviewlibrary
{
    public class WebViewOptions
    {
        private static string TAG = "WebViewOptions";

        public bool autoScale;
        public bool allowInlineMediaPlayback;
        public bool mediaPlaybackRequiresUserAction;
        public bool allowZooming;
        public bool allowScrolling;
        public string scrollBarStyle;
        public bool keyboardDisplayRequiresUserAction;
        public int backgroundColour;
        public bool backgroundEnabled;
        public bool bounces;
        public bool disableLongPressGestures;
        public Boolean useWebKitIfAvailable;
        /// <summary>
        /// Read by CefLifeSpanHandler for popups and by CefResourceRequestHandler to rewrite _blank
        /// targets.
        /// </summary>
        public string linkTargetAction;
        public int cachePolicy;
       

        public WebViewOptions()
        {
            useWebKitIfAvailable = true;
            linkTargetAction = LinkTargetAction.DEFAULT;
            cachePolicy = CachePolicy.LOAD_DEFAULT;
        }
    }

}
