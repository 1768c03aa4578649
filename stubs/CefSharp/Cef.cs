// Stand-in for CefSharp (embedded Chromium), which NuGet does not serve here. It holds only the
// types and members that nativewebviewlibrary uses, with the plainest behaviour that lets the
// library's own code run; there is no Chromium behind it and nothing is rendered.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CefSharp
{
    public static class Cef
    {
        public static string CefVersion
        {
            get { return "0.0.0-stand-in"; }
        }

        public static bool IsInitialized { get; private set; }

        public static bool Initialize(CefSettings settings)
        {
            IsInitialized = true;
            return true;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }

        public static ICookieManager GetGlobalCookieManager(ICompletionCallback callback)
        {
            return new CookieManager();
        }
    }

    public static class CefSharpSettings
    {
        public static bool ShutdownOnExit { get; set; } = true;
    }

    public enum LogSeverity
    {
        Default = 0,
        Verbose = 1,
    }

    public class CefSettings
    {
        public string BrowserSubprocessPath { get; set; }
        public string ResourcesDirPath { get; set; }
        public bool PersistSessionCookies { get; set; }
        public int RemoteDebuggingPort { get; set; }
        public string CachePath { get; set; }
        public string LogFile { get; set; }
        public LogSeverity LogSeverity { get; set; }
        public string UserAgent { get; set; }
        public Dictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
    }

    public interface IRequestContext
    {
    }

    public class RequestContextSettings
    {
        public string CachePath { get; set; }
    }

    public class RequestContext : IRequestContext
    {
        public RequestContext(RequestContextSettings settings)
        {
        }
    }

    public interface ICompletionCallback
    {
    }

    public interface IDeleteCookiesCallback
    {
    }

    public class Cookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public interface ICookieVisitor : IDisposable
    {
        bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie);
    }

    public interface ICookieManager
    {
        bool DeleteCookies(string url, string name, IDeleteCookiesCallback callback);
        bool VisitAllCookies(ICookieVisitor visitor);
    }

    /// <summary>
    /// Holds no cookies, since no page ever sets one: deleting succeeds and a visit ends at once.
    /// </summary>
    class CookieManager : ICookieManager
    {
        public bool DeleteCookies(string url, string name, IDeleteCookiesCallback callback)
        {
            return true;
        }

        public bool VisitAllCookies(ICookieVisitor visitor)
        {
            visitor.Dispose();
            return true;
        }
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Result { get; set; }
    }

    public interface IJavascriptCallback
    {
        Task<JavascriptResponse> ExecuteAsync(params object[] parms);
    }
}
