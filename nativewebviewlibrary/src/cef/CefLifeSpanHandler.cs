/*
 * Decides what happens when a page tries to open a new window, following the view's
 * linkTargetAction. OnBlocked is raised with the URL when such a link is refused.
 */
using System;
using CefSharp;
using FREInterface;
using System.Diagnostics;
using System.Windows;

namespace nativewebviewlibrary.cef
{
    public class CefLifeSpanHandler : ILifeSpanHandler
    {
        public event EventHandler<string> OnBlocked;

        private WebViewOptions _options;

        public CefLifeSpanHandler( WebViewOptions options )
        {
            _options = options;
        }

        public bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
            // True only for a live browser that is not a popup; popups and disposed browsers get
            // false and CEF's default close handling.
            return !browser.IsDisposed && !browser.IsPopup;
        }

        public void OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {}

        public void OnBeforeClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {}

        public bool OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, Boolean userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            Console.WriteLine(string.Format("OnBeforePopup: {0} [{1}]", targetUrl, targetFrameName));

            // No managed browser is supplied, so an allowed popup gets a native CEF window sized
            // 800 by 600.
            newBrowser = null;

            windowInfo.Width = 800;
            windowInfo.Height = 600;

            switch (_options.linkTargetAction)
            {
                case LinkTargetAction.DEFAULT:
                    // Returning false lets CEF open the popup; the true returned in the other
                    // cases cancels it.
                    return false;
                case LinkTargetAction.BLOCK:
                    OnBlocked?.Invoke(this, targetUrl);
                    return true;
                case LinkTargetAction.SYSTEM_BROWSER:
                    Uri targetUri;
                    // Only absolute http, https or mailto URLs are handed to the shell through
                    // Process.Start; any other URL is dropped, but the popup is still cancelled.
                    if (Uri.TryCreate(targetUrl, UriKind.Absolute, out targetUri)
                        && (targetUri.Scheme == Uri.UriSchemeHttp || targetUri.Scheme == Uri.UriSchemeHttps || targetUri.Scheme == Uri.UriSchemeMailto))
                    {
                        Process.Start(targetUrl);
                    }
                    return true;
                case LinkTargetAction.CURRENT_WEBVIEW:
                    chromiumWebBrowser.Load(targetUrl);
                    return true;
            }
            // Reached for a null or unrecognised linkTargetAction, which allows the popup just as
            // DEFAULT does.
            return false;
        }
    }
}
