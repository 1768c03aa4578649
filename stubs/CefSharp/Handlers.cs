// Stand-in for CefSharp's browser, handler and request types (see Cef.cs): only what
// nativewebviewlibrary uses. Interfaces that nothing here calls through are left empty.
using System;
using System.IO;

namespace CefSharp
{
    /// <summary>
    /// This stub declares only Load, while CefSharp's IWebBrowser also holds the browser's
    /// navigation, script and handler members; here those sit on ChromiumWebBrowser alone.
    /// </summary>
    public interface IWebBrowser
    {
        void Load(string url);
    }

    public interface IBrowser
    {
        bool IsDisposed { get; }
        bool IsPopup { get; }
    }

    public interface IFrame
    {
        bool IsMain { get; }
    }

    [Flags]
    public enum UrlRequestFlags
    {
        None = 0,
        AllowStoredCredentials = 1 << 3,
        OnlyFromCache = 1 << 6,
    }

    public interface IRequest
    {
        string Url { get; }
        UrlRequestFlags Flags { get; set; }
        void SetHeaderByName(string name, string value, bool overwrite);
    }

    public interface IResponse
    {
    }

    public interface IRequestCallback
    {
    }

    public enum CefReturnValue
    {
        Cancel = 0,
        Continue = 1,
    }

    public enum CefErrorCode
    {
        None = 0,
        Aborted = -3,
    }

    public enum FilterStatus
    {
        NeedMoreData,
        Done,
        Error,
    }

    /// <summary>
    /// Filter is called again and again: with each chunk of the response body in dataIn, and with
    /// a null dataIn once the body has ended, until it returns Done or Error. It reports how much
    /// of dataIn it read and how much it wrote to dataOut, which holds at most dataOut.Length bytes.
    /// </summary>
    public interface IResponseFilter : IDisposable
    {
        bool InitFilter();
        FilterStatus Filter(Stream dataIn, out long dataInRead, Stream dataOut, out long dataOutWritten);
    }

    public interface IRequestHandler
    {
    }

    public interface IResourceRequestHandler
    {
    }

    public enum WindowOpenDisposition
    {
    }

    public interface IPopupFeatures
    {
    }

    public interface IWindowInfo
    {
        int Width { get; set; }
        int Height { get; set; }
    }

    public interface IBrowserSettings
    {
    }

    /// <summary>
    /// This handler is empty here, as are the display and context menu handlers, so a handler set
    /// on the browser is never called, unlike in CefSharp.
    /// </summary>
    public interface ILifeSpanHandler
    {
    }

    public interface IDisplayHandler
    {
    }

    public interface IContextMenuHandler
    {
    }

    public interface IContextMenuParams
    {
    }

    public interface IMenuModel
    {
        bool Clear();
    }

    public interface IRunContextMenuCallback
    {
    }

    public enum CefMenuCommand
    {
    }

    public enum CefEventFlags
    {
    }

    public class AddressChangedEventArgs : EventArgs
    {
        public string Address { get; set; }
    }

    public class TitleChangedEventArgs : EventArgs
    {
        public string Title { get; set; }
    }

    public class StatusMessageEventArgs : EventArgs
    {
        public string Value { get; set; }
    }

    public class ConsoleMessageEventArgs : EventArgs
    {
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public IFrame Frame { get; set; }
        public string Url { get; set; }
        public int HttpStatusCode { get; set; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public IFrame Frame { get; set; }
        public CefErrorCode ErrorCode { get; set; }
        public string ErrorText { get; set; }
    }
}

namespace CefSharp.Enums
{
    public enum CursorType
    {
    }
}

namespace CefSharp.Structs
{
    public struct Size
    {
    }

    public struct CursorInfo
    {
    }
}

namespace CefSharp.Handler
{
    /// <summary>
    /// No stub code calls the methods of this class or of ResourceRequestHandler below, whereas
    /// CefSharp calls them for navigations and resource requests.
    /// </summary>
    public class RequestHandler : IRequestHandler
    {
        protected virtual bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            return false;
        }

        protected virtual IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            return null;
        }
    }

    public class ResourceRequestHandler : IResourceRequestHandler
    {
        protected virtual IResponseFilter GetResourceResponseFilter(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            return null;
        }

        protected virtual CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            return CefReturnValue.Continue;
        }
    }
}
