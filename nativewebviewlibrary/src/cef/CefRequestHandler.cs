/*
 * Connects CEF request callbacks to one CefWebView. Navigation decisions are delegated to the
 * view, and each resource request gets a new CefResourceRequestHandler bound to that same view.
 */
using CefSharp;
using CefSharp.Handler;


namespace nativewebviewlibrary.cef
{
    public class CefRequestHandler : RequestHandler
    {
		private static string TAG = "CefRequestHandler";


        private CefWebView _webview;
		
        public CefRequestHandler( CefWebView sourceWebView )
        {
            _webview = sourceWebView;
        }

        protected override bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
			// The view's result goes straight back to CEF, where true cancels the navigation.
			return _webview.OnBeforeBrowse( chromiumWebBrowser, browser, frame, request, userGesture, isRedirect );
        }


        protected override IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            return new CefResourceRequestHandler( _webview );
        }
    }
}
