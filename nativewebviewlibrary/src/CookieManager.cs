/*
 * Wraps CEF's process-wide cookie store. Each call is logged through the supplied context, and any
 * exception is reported to that context rather than thrown to the caller.
 */
using CefSharp;
using System;

namespace nativewebviewlibrary
{
    public class CookieManager
    {
        const string TAG = "CookieManager";

        //
        //  PRIVATE VARS
        
        private IExtensionContext _extContext;

        //
        //  CONSTRUCTOR

        public CookieManager(IExtensionContext extensionContext)
        {
            _extContext = extensionContext;
        }


        
        //
        //  METHODS

        public void removeAllCookies()
        {
            _extContext.log(TAG, "removeAllCookies()");
            try
            {
                // Passes empty URL and cookie-name filters and no completion callback to the
                // global cookie manager, itself fetched without a callback.
                Cef.GetGlobalCookieManager(null).DeleteCookies("", "", null);
            }
            catch (Exception e)
            {
                _extContext.handleException(e);
            }
        }
    }
}
