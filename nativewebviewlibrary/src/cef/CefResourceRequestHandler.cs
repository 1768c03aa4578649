/*
 * Adjusts each resource request and response for one CefWebView. Before loading, it applies the
 * view's user agent, extra headers and cache mode. When links target the current view, it filters
 * response bodies so that _blank targets become _self.
 */
using System;
using CefSharp;
using CefSharp.Handler;
using System.Collections.Generic;


namespace nativewebviewlibrary.cef
{
    public class CefResourceRequestHandler : ResourceRequestHandler
    {
		private static string TAG = "CustomResourceRequestHandler";

        private CefWebView _webview;

        public CefResourceRequestHandler(CefWebView sourceWebView)
        {
            _webview = sourceWebView;
        }

        protected override IResponseFilter GetResourceResponseFilter(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            try
            {
                // Any exception here, such as from a null options object or link action, is
                // swallowed and the default filter is used.
                if (_webview.getOptions().linkTargetAction.Equals(LinkTargetAction.CURRENT_WEBVIEW))
                {
                    // Both quoting styles are rewritten so such links stay in the same view
                    // instead of raising a popup.
                    return new FindReplaceResponseFilter(new Dictionary<string, string> {
                        {"target=\"_blank\"", "target=\"_self\""},
                        {"target='_blank'", "target='_self'"}
                    });
                }
            } catch { }
            return base.GetResourceResponseFilter(chromiumWebBrowser, browser, frame, request, response);
        }

        protected override CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback) {

            if (!String.IsNullOrEmpty(_webview.getSetUserAgent()))
            {
                // The final true overwrites any existing value, so this replaces CEF's own user
                // agent as well.
                request.SetHeaderByName("user-agent", _webview.getSetUserAgent(), true);
            }

			if ( _webview.getHeaders() != null )
			{
				foreach ( Header header in _webview.getHeaders() )
                {
					System.Console.WriteLine(string.Format("CefResourceRequestHandler:HEADER( {0} )", header.name));
                    // Headers are applied in list order with overwrite, so a later header with the
                    // same name wins.
                    request.SetHeaderByName(header.name, header.value, true);
                }
			}

            switch (_webview.getOptions().cachePolicy)
            {
                case CachePolicy.LOAD_CACHE_ONLY:
                    // Replaces all existing flags; every other policy leaves the request
                    // untouched.
                    request.Flags = UrlRequestFlags.OnlyFromCache | UrlRequestFlags.AllowStoredCredentials;
                    break;
                case CachePolicy.LOAD_DEFAULT:
                    break;
                case CachePolicy.LOAD_CACHE_ELSE_NETWORK:
                    break;
                case CachePolicy.LOAD_NO_CACHE:
                    break;
            }

			return CefReturnValue.Continue;
		}
    }
}
