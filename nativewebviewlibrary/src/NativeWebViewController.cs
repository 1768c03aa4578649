/*
 * Owns the CEF-backed web views and hands out integer identifiers for them. createWebView builds
 * nothing until CefWebViewController reports initialised, so initialisePlatform has to finish
 * successfully first. Views are found by identifier with a linear scan of the list. dispose tears
 * down every view and then CEF itself, after which the controller can no longer be used.
 */
using System;
using System.Runtime.InteropServices;

using CefSharp;
using System.Threading.Tasks;
using System.Collections;
using nativewebviewlibrary.events;
using nativewebviewlibrary.cef;

namespace nativewebviewlibrary
{
    public class NativeWebViewController
    {
        private static string TAG = "NativeWebViewController";

        //
        //  PRIVATE VARS

        private IExtensionContext _extContext;
        /// <summary>
        /// Holds IWebView instances; identifiers are unique within it because createWebView always
        /// picks an unused one.
        /// </summary>
        private ArrayList _webviews;
        private CookieManager _cookieManager;

        //
        //  CONSTRUCTOR 

        public NativeWebViewController(IExtensionContext extensionContext)
        {
            _extContext = extensionContext;
            _webviews = new ArrayList();
        }

        public Boolean isSupported()
        {
            return true;
        }

        public string version()
        {
            return Cef.CefVersion;
        }

        public void initialisePlatform(NativeWebViewOptions options)
        {
            // Runs on a continuation after a 50 ms delay, so this call returns before CEF is
            // initialised. The outcome arrives later as an INITIALISED event whose JSON has
            // success but no id; an exception goes to handleException instead of producing that
            // event.
            Task.Delay(50).ContinueWith((_) => {
                _extContext.log(TAG, string.Format("initialisePlatform({0})", options.ToString()));
                try
                {
                    bool success = CefWebViewController.init(options);
                    _extContext.dispatchEvent(NativeWebViewEvent.INITIALISED, NativeWebViewEvent.formatWebViewForSuccessEvent(null, success));
                }
                catch (Exception e)
                {
                    _extContext.handleException(e);
                }
            });
        }

        public void dispose()
        {
            if (_webviews != null)
            {
                for (int i = 0; i < _webviews.Count; i++)
                {
                    IWebView webView = (IWebView)_webviews[i];
                    disposeWebViewInternal(webView);
                }
                _webviews.Clear();
                // With the list and context set to null, methods such as getWebView or
                // createWebView throw if called after dispose.
                _webviews = null;
            }
            CefWebViewController.dispose();
            _extContext = null;
        }

        public int createWebView(ViewRect viewport, WebViewOptions options)
        {
            _extContext.log(TAG, "createWebView()");

            //  Ensure the requested ID is unique
            int id = 1;
            // Picks the lowest free identifier counting up from 1: with views 1 and 3 present, the
            // loop stops at 2.
            while (getWebView(id) != null)
            {
                id++;
            }

            try
            {
                if ( CefWebViewController.isInitialised() )
                {
                    IWebView webView = new CefWebView(_extContext);
                    webView.create(id, viewport, options);
                    _webviews.Add(webView);
                    // The view is added only after create succeeds; -1 comes back when CEF is not
                    // initialised or creation throws.
                    return webView.identifier;
                }
            }
            catch (Exception e)
            {
                _extContext.handleException(e);
            }
            return -1;
        }

        public void disposeWebView(int identifier)
        {
            _extContext.log(TAG, "disposeWebView( " + identifier.ToString() + " )");
            IWebView webView = getWebView(identifier);
            if (webView != null)
            {
                // The view is removed from the list before it is disposed; an unknown identifier
                // is ignored.
                _webviews.Remove(webView);
                disposeWebViewInternal(webView);
            }
        }

        public IWebView getWebView(int identifier)
        {
            for (int i = 0; i < _webviews.Count; i++)
            {
                IWebView webView = (IWebView)_webviews[i];
                if (webView.identifier == identifier)
                {
                    return webView;
                }
            }
            return null;
        }

		internal void disposeWebViewInternal(IWebView webView)
        {
            webView.dispose();
        }


        public CookieManager cookieManager()
        {
            // Created on the first call and reused afterwards, sharing this controller's extension
            // context.
            if (_cookieManager == null)
            {
                _cookieManager = new CookieManager(_extContext);
            }
            return _cookieManager;
        }

    }
}
