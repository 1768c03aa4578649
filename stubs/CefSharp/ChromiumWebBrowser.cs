// Stand-in for CefSharp's WinForms browser control (see Cef.cs). There is no Chromium behind it:
// it keeps the address it is sent to and answers that no page script ran.
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CefSharp.WinForms.Host
{
    public class ChromiumHostControlBase : Control
    {
    }
}

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Host.ChromiumHostControlBase, IWebBrowser
    {
        public ChromiumWebBrowser(string address, IRequestContext requestContext = null)
        {
            Address = address;
        }

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<AddressChangedEventArgs> AddressChanged;
        public event EventHandler<TitleChangedEventArgs> TitleChanged;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<LoadErrorEventArgs> LoadError;
        public event EventHandler IsBrowserInitializedChanged;
        public event EventHandler<StatusMessageEventArgs> StatusMessage;

        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }
        public IRequestHandler RequestHandler { get; set; }

        public string Address { get; private set; }
        public bool CanGoBack { get; private set; }
        public bool CanGoForward { get; private set; }

        /// <summary>
        /// This stub only records the address and never raises the events above, unlike CefSharp,
        /// which loads the page and raises them.
        /// </summary>
        public void Load(string url)
        {
            Address = url;
        }

        public void LoadHtml(string html, string url = "about:blank")
        {
            Address = url;
        }

        /// <summary>
        /// Back is empty here, as are Forward, Stop and Reload; in CefSharp these navigate.
        /// </summary>
        public void Back()
        {
        }

        public void Forward()
        {
        }

        public void Stop()
        {
        }

        public void Reload()
        {
        }

        public Task<JavascriptResponse> EvaluateScriptAsync(string script)
        {
            return Task.FromResult(new JavascriptResponse { Success = false, Message = "No renderer runs scripts in this stand-in" });
        }

        public Task<string> GetSourceAsync()
        {
            return Task.FromResult("");
        }

        public ICookieManager GetCookieManager()
        {
            return Cef.GetGlobalCookieManager(null);
        }
    }
}
