/*
 * Hosts one Chromium browser inside a native child window of the host application's window and
 * passes its navigation, title, load and error activity to the host as named events through the
 * extension context. create builds the chain of browser, CefWindowsFormsHost, MainGrid of this
 * page and HwndSource child window. It must run before the other members, because they use
 * _browser and _webViewWindow. Viewport values arrive in logical units and are kept in _viewport
 * as physical pixels scaled by the system scale factor. Main-frame navigations are held in
 * OnBeforeBrowse until the host answers a locationChanging event through shouldLoadLocation, and
 * the two meet on m_lock. Many public calls log, act, and pass any exception to the context's
 * handleException instead of throwing.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Host;
using Newtonsoft.Json.Linq;
using nativewebviewlibrary.cef;
using nativewebviewlibrary.events;
using Point = System.Drawing.Point;
using UserControl = System.Windows.Controls.UserControl;
using Window = System.Windows.Window;

namespace nativewebviewlibrary.cef
{
    public partial class CefWebView : Page, IWebView, IDisplayHandler
    {
        /// <summary>
        /// Gathers the name and value of each visited cookie and lets getCookies block until the
        /// enumeration ends. The wait handle is set either when the last cookie is visited or when
        /// Dispose runs.
        /// </summary>
        class CookieMonster : ICookieVisitor
        {
            /// <summary>
            /// Keeps visit order and keeps duplicate names; getCookies later collapses them.
            /// </summary>
            private readonly List<Tuple<string, string>> cookies = new List<Tuple<string, string>>();
            private readonly ManualResetEventSlim gotAllCookies = new ManualResetEventSlim(false);

            public bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie)
            {
                cookies.Add(new Tuple<string, string>(cookie.Name, cookie.Value));

                // count is zero-based, so with total 3 the handle is set on the visit whose count
                // is 2.
                if (count == total - 1)
                {
                    // Last cookie reached, so set the waithandle to free anything waiting.
                    gotAllCookies.Set();
                }

                // Continue enumeration.
                return true;
            }

            /// <summary>
            /// Blocks the caller with no timeout until Visit sees the last cookie or Dispose is
            /// called.
            /// </summary>
            public void WaitForAllCookies()
            {
                gotAllCookies.Wait();
            }

            /// <summary>
            /// Exposes the list itself, not a copy, in visit order.
            /// </summary>
            public IEnumerable<Tuple<string, string>> NamesValues
            {
                get { return cookies; }
            }

            public void Dispose()
            {
                // In case we are enumerating no cookies at all
                // make sure we set the event.
                gotAllCookies.Set();
            }
        }
        private const string TAG = "CefWebView";
        private IExtensionContext _extContext;
        private WebViewOptions _options;
        private ArrayList _headers;
        private CefWindowsFormsHost _host;
        private ChromiumWebBrowser _browser;
        /// <summary>
        /// Host application window from getHwnd; it becomes the parent of the child window.
        /// </summary>
        private IntPtr _airWindow;
        /// <summary>
        /// Handle of the HwndSource child window made in create; every ShowWindow, UpdateWindow,
        /// SetWindowPos, GetWindowRect and DestroyWindow call here targets it.
        /// </summary>
        private IntPtr _webViewWindow;
        /// <summary>
        /// Stored in physical pixels (logical value times _scaleFactor); getViewport converts back.
        /// </summary>
        private ViewRect _viewport;
        private bool _visible;
        private double _scaleFactor;
        /// <summary>
        /// HTTP status of the last main-frame load; it is -1 after an address change until the next
        /// main frame finishes.
        /// </summary>
        private int _statusCode = -1;
        private string _title;
        private string _htmlSource = "";
        private string _userAgent = "";
        /// <summary>
        /// _awaitingResponse, m_lock and _changeRequests form the handshake between OnBeforeBrowse
        /// and shouldLoadLocation: the flag stays true while a navigation waits, and answers are
        /// keyed by the uuid sent in the event.
        /// </summary>
        private bool _awaitingResponse;
        private readonly object m_lock = new object();
        private Dictionary<string, bool> _changeRequests;
        /// <summary>
        /// Last capture from drawViewPortToBitmapData; null until the first capture.
        /// </summary>
        private Bitmap _capturedBitmapData;
        /// <summary>
        /// Set in create and used in the child window name and in logs.
        /// </summary>
        public int identifier { get; set; }

        public WebViewOptions getOptions()
        {
            return _options;
        }

        public ArrayList getHeaders()
        {
            return _headers;
        }


        /// <summary>
        /// Builds only the page and the forms host; the browser and the native window are made
        /// later in create.
        /// </summary>
        public CefWebView(IExtensionContext extensionContext)
        {
            InitializeComponent();
            _extContext = extensionContext;
            
            _host = new CefWindowsFormsHost();
            _host.IsManipulationEnabled = true;
        }

        /// <summary>
        /// Throws, instead of reporting through handleException, when there is no host window or
        /// the browser subprocess is missing, so the caller learns at once that the view cannot be
        /// used.
        /// </summary>
        public void create(int identifier, ViewRect viewport, WebViewOptions options)
        {
            System.Console.Write("CefWebView():create host" );
            _extContext.log(TAG, String.Format("create( {0}, {1}, ... )", identifier, viewport.toString()));
            this.identifier = identifier;
            _options = options;
            
            _scaleFactor = WinAPI.GetScaleFactor();
            // Example: a viewport of (10, 20, 400, 300) with scale factor 1.5 is stored as (15,
            // 30, 600, 450).
            _viewport = new ViewRect
            {
                x = Convert.ToInt32(viewport.x * _scaleFactor),
                y = Convert.ToInt32(viewport.y * _scaleFactor),
                width = Convert.ToInt32(viewport.width * _scaleFactor),
                height = Convert.ToInt32(viewport.height * _scaleFactor)
            };
            _visible = true;

            _airWindow = _extContext.getHwnd();
            if (_airWindow == IntPtr.Zero)
            {
                throw new Exception("Cannot find AIR Window");
            }

            if (CefWebViewController.isSupported())
            {
                // LOAD_NO_CACHE gets its own request context with no cache path, so it does not use
                // the global CachePath set by CefWebViewController.init. Every other value uses the
                // global context.
                switch (_options.cachePolicy)
                {
                    case CachePolicy.LOAD_NO_CACHE:
                        CefSharp.RequestContext ncRequestContext = new RequestContext(new RequestContextSettings { CachePath = null });
                        _browser = new ChromiumWebBrowser("", ncRequestContext) { Dock = System.Windows.Forms.DockStyle.Fill };
                        break;
                    case CachePolicy.LOAD_DEFAULT:
                    case CachePolicy.LOAD_CACHE_ONLY:
                    default:
                        _browser = new ChromiumWebBrowser("") { Dock = System.Windows.Forms.DockStyle.Fill };
                        break;
                }

                var lifeSpanHandler = new CefLifeSpanHandler(options);
                // The life span handler reports blocked links through OnLinkBlocked.
                lifeSpanHandler.OnBlocked += OnLinkBlocked;
                _browser.LifeSpanHandler = lifeSpanHandler;
                _browser.FrameLoadEnd += OnFrameLoaded; 
                _browser.AddressChanged += OnBrowserAddressChanged;
                _browser.TitleChanged += OnBrowserTitleChanged;
                _browser.LoadingStateChanged += OnBrowserLoadingStateChanged;
                _browser.LoadError += OnLoadError;
                _browser.IsBrowserInitializedChanged += OnBrowserInitialized;                
                _browser.StatusMessage += OnStatusMessage;
                _browser.MenuHandler = new CefContextMenuHandler();
                _browser.RequestHandler = new CefRequestHandler(this);

                // The browser sits in the forms host and the host in MainGrid. The page then
                // becomes the root visual of a native child window that is parented to the host
                // window and placed with the scaled viewport.
                _host.Child = _browser;
                MainGrid.Children.Add(_host);
                HwndSourceParameters parameters = new HwndSourceParameters();
                parameters.SetPosition(_viewport.x, _viewport.y);
                parameters.SetSize(_viewport.width, _viewport.height);
                parameters.ParentWindow = _airWindow;
                parameters.WindowName = "Cef Window " + identifier;
                parameters.WindowStyle = 1073741824; // WS_CHILD;
                parameters.AcquireHwndFocusInMenuMode = true;
                

                HwndSource source = new HwndSource(parameters);
                source.RootVisual = this;
                // This handle is the one that all later sizing, showing, capture and destroy calls
                // act on.
                _webViewWindow = source.Handle;
                
                WinAPI.ShowWindow(_webViewWindow, ShowWindowCommands.SW_SHOW);
                WinAPI.UpdateWindow(_webViewWindow);
            }
            else
            {
                throw new Exception("CefWebView not supported");
            }
        }

        /// <summary>
        /// Detaches the browser from the forms host, disposes each of them, then destroys the
        /// native child window. A failure in any step skips the steps after it and goes to
        /// handleException.
        /// </summary>
        public void dispose()
        {
            _extContext.log(TAG, String.Format("dispose( {0} )", identifier));
            try
            {
                if (_host != null)
                {
                    _host.Child = null;
                    _host.Dispose();
                    _host = null;
                }
                if (_browser != null)
                {
                    _browser.Dispose();
                    _browser = null;
                }
                WinAPI.DestroyWindow(_webViewWindow);
            }
            catch (Exception e)
            {
                _extContext.handleException(e);
            }
        }

        /// <summary>
        /// Divides back to logical units, and Convert.ToInt32 rounds to the nearest value. For
        /// example, a stored 151 at scale 1.5 gives 100.67, which comes back as 101.
        /// </summary>
        public ViewRect getViewport()
        {
            return new ViewRect
            {
                x = Convert.ToInt32(_viewport.x / _scaleFactor),
                y = Convert.ToInt32(_viewport.y / _scaleFactor),
                width = Convert.ToInt32(_viewport.width / _scaleFactor),
                height = Convert.ToInt32(_viewport.height / _scaleFactor)
            };
        }

        /// <summary>
        /// Scales the new rectangle, then tells SetWindowPos to skip whichever of size or position
        /// is unchanged. For example, going from (15, 30, 600, 450) to (45, 30, 600, 450) sets
        /// SWP_NOSIZE only, so the window moves but is not resized.
        /// </summary>
        public void setViewport(ViewRect viewport)
        {
            _extContext.log(TAG, String.Format("setViewport( {0} )", viewport.toString()));
            try
            {
                var newViewport = new ViewRect
                {
                    x = Convert.ToInt32(viewport.x * _scaleFactor),
                    y = Convert.ToInt32(viewport.y * _scaleFactor),
                    width = Convert.ToInt32(viewport.width * _scaleFactor),
                    height = Convert.ToInt32(viewport.height * _scaleFactor)
                };

                WindowPositionFlags flags = 0;
                if (newViewport.width == _viewport.width && newViewport.height == _viewport.height)
                {
                    flags |= WindowPositionFlags.SWP_NOSIZE;
                }

                if (newViewport.x == _viewport.x && newViewport.y == _viewport.y)
                {
                    flags |= WindowPositionFlags.SWP_NOMOVE;
                }

                // Assigned only after both comparisons, because they need the previous rectangle.
                _viewport = newViewport;

                // No SWP_NOZORDER flag is passed, so the IntPtr.Zero insert-after handle also
                // places the window at the top of its siblings.
                WinAPI.SetWindowPos(_webViewWindow, IntPtr.Zero, _viewport.x, _viewport.y, _viewport.width, _viewport.height, flags);
                WinAPI.UpdateWindow(_webViewWindow);
            }
            catch (Exception e)
            {
                _extContext.handleException(e);
            }
        }

        public bool getVisible()
        {
            return _visible;
        }

        public void setVisible(bool visible)
        {
            _extContext.log(TAG, String.Format("setVisible( {0} )", visible));
            try
            {
                // Updated before the window call, so getVisible reports the requested state even
                // if ShowWindow throws.
                _visible = visible;
                WinAPI.ShowWindow(_webViewWindow, visible ? ShowWindowCommands.SW_SHOWNORMAL : ShowWindowCommands.SW_HIDE);
                WinAPI.UpdateWindow(_webViewWindow);	
            }
            catch (Exception e)
            {
                _extContext.handleException(e);
            }
        }

        public void setFocus(bool focused)
        {
            _extContext.log(TAG, String.Format("setFocus( {0} )", focused));
            try
            {
                // Only a request to focus is acted on; false leaves focus where it is.
                if (focused)
                {
                    _browser.Focus();
                }
            }
            catch (Exception e)
            {
                _extContext.handleException(e);
            }
        }

        public String getLocation()
        {
            try
            {
                return _browser.Address;
            }
            catch (Exception e)
            {
                _extContext.handleException(e);
            }
            return "";	
        }

        /// <summary>
        /// Gives the last title stored by OnBrowserTitleChanged, or "" before any title has
        /// arrived.
        /// </summary>
        public String getTitle()
        {
            try
            {
                if (_title != null)
                    return _title;
            }
            catch (Exception e)
            {
                _extContext.handleException(e);
            }
            return "";
        }

        /// <summary>
        /// Source of the last main frame, filled asynchronously in OnFrameLoaded; it is "" until
        /// then.
        /// </summary>
        public String getHtmlSource()
        {
            return _htmlSource;
        }

        /// <summary>
        /// The per-view value from setUserAgent wins over the global one stored by
        /// CefWebViewController.init, and "" is returned when neither is set.
        /// </summary>
        public String getUserAgent()
        {
            try
            {
                if (!string.IsNullOrEmpty(_userAgent))
                {
                    return _userAgent;
                }
                if (!string.IsNullOrEmpty(CefWebViewController.options.userAgent))
                {
                    return CefWebViewController.options.userAgent;
                }
            }
            catch (Exception e)
            {
                _extContext.handleException(e);
            }
            return "";
        }

        public void setUserAgent(String userAgent)
        {
            _userAgent = userAgent;
        }

        /// <summary>
        /// Gives only the per-view value, without the global fallback that getUserAgent uses.
        /// </summary>
        internal String getSetUserAgent()
        {
            return _userAgent;
        }

        public int getStatusCode()
        {
            return _statusCode;
        }

        /// <summary>
        /// Gathers all cookies synchronously into a JSON object string that maps name to value,
        /// e.g. {"a": "1"}, and returns "{}" on any exception.
        /// </summary>
        public String getCookies()
        {
            try
            {
                var cookieMonster = new CookieMonster();
                var cookieManager = _browser.GetCookieManager();
                // Waits only when VisitAllCookies accepted the visitor; otherwise the list is read
                // as it is.
                if (cookieManager.VisitAllCookies(cookieMonster))
                {
                    cookieMonster.WaitForAllCookies();
                }
                JObject result = new JObject();
                foreach (Tuple<string, string> keyValue in cookieMonster.NamesValues)
                {
                    // A later cookie with the same name replaces an earlier one in the object.
                    result[keyValue.Item1] = keyValue.Item2;
                }
                return result.ToString();
            }
            catch (Exception e)
            {
                _extContext.handleException(e);
            }
            return "{}";
        }

        public bool canGoBack()
        {
            _extContext.log(TAG, String.Format("canGoBack()"));
            try
            {
                return _browser.CanGoBack;
            }
            catch (Exception e)
            {
                _extContext.handleException(e);
            }
            return false;
        }

        public bool canGoForward()
        {
            _extContext.log(TAG, String.Format("canGoForward()"));
            try
            {
                return _browser.CanGoForward;
            }
            catch (Exception e)
            {
                _extContext.handleException(e);
            }

            return false;
        }

        public void historyBack()
        {
            _extContext.log(TAG, String.Format("historyBack()"));
            try
            {
                // Does nothing when there is no back entry, and historyForward acts the same way
                // for forward entries.
                if (_browser.CanGoBack) _browser.Back(); 
            }
            catch (Exception e)
            {
                _extContext.handleException(e);
            }
        }

        public void historyForward()
        {
            _extContext.log(TAG, String.Format("historyForward()"));
            try
            {
                if (_browser.CanGoForward) _browser.Forward();
            }
            catch (Exception e)
            {
                _extContext.handleException(e);
            }
        }

        /// <summary>
        /// Stores the headers for getHeaders and logs each one, but the browser is given the URL
        /// alone. An element that is not a Header throws in the loop before Load runs, and the
        /// exception goes to handleException.
        /// </summary>
        public void loadURL(string url, ArrayList headers)
        {
            _extContext.log(TAG, String.Format("loadURL( {0}, {1} )", url, headers.Count));
            try
            {
                _headers = headers;
                foreach (Header header in _headers)
                {
                    _extContext.log(TAG, String.Format("loadURL:Header( {0}, {1} )", header.name, header.value));
                }
                _browser.Load(url);
            }
            catch (Exception e)
            {
                _extContext.handleException(e);
            }
        }

        public void loadString(string text, string mimeType, string baseUrl)
        {
            _extContext.log(TAG, String.Format("loadString( {0}, {1}, {2} )", text, mimeType, baseUrl));
            try
            {
                // A null or empty baseUrl loads the markup without a base address; otherwise the
                // markup is loaded under baseUrl.
                if (baseUrl != null && baseUrl.Length > 0)
                {
                    _browser.LoadHtml(text, baseUrl);
                }
                else
                {
                    _browser.LoadHtml(text);
                }
            }
            catch (Exception e)
            {
                _extContext.handleException(e);
            }
        }

        public void stop()
        {
            _extContext.log(TAG, String.Format("stop()"));
            try
            {
                _browser.Stop();
            }
            catch (Exception e)
            {
                _extContext.handleException(e);
            }
        }

        public void reload()
        {
            _extContext.log(TAG, String.Format("reload()"));
            try
            {
                _browser.Reload();
            }
            catch (Exception e)
            {
                _extContext.handleException(e);
            }
        }

        /// <summary>
        /// Starts the script and returns "" at once. The result reaches the host later as a
        /// javascriptResponse or error event, from a thread-pool continuation that waits for
        /// evaluateJavascript_complete to finish.
        /// </summary>
        public string evaluateJavascript(string script)
        {
            _extContext.log(TAG, String.Format("evaluateJavascript( {0} )", script));
            try
            {
                _browser.EvaluateScriptAsync(script).ContinueWith(
                    t =>
                    {
                        if (!t.IsFaulted)
                        {
                            JavascriptResponse response = t.Result;
                            evaluateJavascript_complete(true, response).Wait();
                        }
                        else
                        {
                            evaluateJavascript_complete(false, null).Wait();
                        }
                    }, TaskScheduler.Default);
            }
            catch (Exception e)
            {
                _extContext.handleException(e);
            }

            return "";
        }

        /// <summary>
        /// On success, a result that is itself a JavaScript function is called once with "" and its
        /// response replaces the original. The result's ToString, or "" for null, goes out as
        /// javascriptResponse. A failed evaluation sends its message both as javascriptResponse and
        /// as an error with code 0, and a faulted task sends only a generic error.
        /// </summary>
        private async Task evaluateJavascript_complete(bool complete, JavascriptResponse response)
        {
            _extContext.log(TAG,String.Format("evaluateJavascript_complete( {0} )", complete));
            if (complete)
            {
                if (response.Success)
                {
                    if (response.Result is IJavascriptCallback)
                    {
                        _extContext.log(TAG, String.Format( "evaluateJavascript_complete(): executing callback" ));
                        response = await ((IJavascriptCallback)response.Result).ExecuteAsync("");
                    }
                    _extContext.dispatchEvent("javascriptResponse", NativeWebViewEvent.formatWebViewForJavascriptResponse(this, response.Result == null ? "" : response.Result.ToString()));
                }
                else
                {
                    _extContext.dispatchEvent("javascriptResponse", NativeWebViewEvent.formatWebViewForJavascriptResponse(this, response.Message));
                    _extContext.dispatchEvent("error", NativeWebViewEvent.formatWebViewForErrorEvent(this, 0, response.Message));
                }
            }
            else
            {
                _extContext.dispatchEvent("error", NativeWebViewEvent.formatWebViewForErrorEvent(this, 0, "Javascript error occurred"));
            }
        }

        /// <summary>
        /// The host's answer to a locationChanging event. The decision is recorded under its uuid
        /// before the flag is cleared and every waiter is woken, so the woken OnBeforeBrowse finds
        /// the entry. Clearing and pulsing under m_lock keeps the wake-up from falling between the
        /// waiter's check and its Wait.
        /// </summary>
        public void shouldLoadLocation(bool shouldLoad, string requestUrl, string uuid)
        {
            _extContext.log(TAG, String.Format("shouldLoadLocation({0},{1},{2})", shouldLoad, requestUrl, uuid));
            try {

                _changeRequests.Add(uuid, shouldLoad);

                Monitor.Enter(m_lock);
                _awaitingResponse = false;
                Monitor.PulseAll(m_lock);
                Monitor.Exit(m_lock);
            }
            catch (Exception e)
            {
                _extContext.handleException(e);
            }
        }

        /// <summary>
        /// Returning true cancels the navigation. URLs with the bridge prefix never load and become
        /// javascriptMessage events carrying the text after the ten-character prefix, so
        /// "airbridge:hello" gives "hello". Sub-frame navigations go ahead without asking the host.
        /// </summary>
        public bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {

            _extContext.log(TAG, String.Format("OnBeforeBrowse({0},{1},{2})", request.Url, userGesture, isRedirect));
            try
            {
                if (request.Url.StartsWith("airbridge:", StringComparison.Ordinal))
                {
                    _extContext.dispatchEvent("javascriptMessage", NativeWebViewEvent.formatWebViewForJavascriptMessage(this, request.Url.Substring(10) ));
                    return true;
                }

                if (_changeRequests == null)
                    _changeRequests = new Dictionary<string, bool>();

                // For a main frame, the calling thread blocks on m_lock until shouldLoadLocation
                // clears _awaitingResponse. The host's shouldLoad is inverted because true here
                // means cancel, so shouldLoad false stops the load.
                if (frame.IsMain) {
                    var uuid = Guid.NewGuid().ToString();
                    _awaitingResponse = true;
                    _extContext.dispatchEvent("locationChanging", NativeWebViewEvent.formatWebViewForLocationChangingEvent(this, _browser.Address, request.Url, uuid));

                    Monitor.Enter(m_lock);
                    while (_awaitingResponse)
                    {
                        Monitor.Wait(m_lock);
                    }
                    Monitor.Exit(m_lock);

                    // If no answer is stored for this uuid, the navigation is allowed.
                    if (_changeRequests.ContainsKey(uuid))
                    {
                        bool shouldLoad = _changeRequests[uuid];
                        _changeRequests.Remove(uuid);
                        return !shouldLoad;
                    }
                }
            }
            catch (Exception e)
            {
                _extContext.handleException(e);
            }
            return false;
        }

        /// <summary>
        /// Copies the screen pixels under the child window's current rectangle, so anything drawn
        /// over the window is captured as well. The new bitmap replaces the stored one, and
        /// drawViewportComplete tells the host it can fetch the image with getCapturedViewport.
        /// </summary>
        public void drawViewPortToBitmapData()
        {
            _extContext.log(TAG, String.Format("drawViewPortToBitmapData()"));
            WinAPI.Rect rc = new WinAPI.Rect();
            WinAPI.GetWindowRect(_webViewWindow, ref rc);
            var offsetY = 0;
            var offsetX = 0;
            var width = rc.right - rc.left;
            var height = rc.bottom - rc.top;
            try
            {
                _capturedBitmapData = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                using (var graphics = Graphics.FromImage(_capturedBitmapData))
                    graphics.CopyFromScreen(rc.left + offsetX, rc.top + offsetY, 0, 0, new Size(width, height), CopyPixelOperation.SourceCopy);
                _extContext.dispatchEvent("drawViewportComplete", NativeWebViewEvent.formatWebViewForEvent(this));
            } catch (Exception e)
            {
                _extContext.handleException(e);
            }
        }

        public Bitmap getCapturedViewport()
        {
            return _capturedBitmapData;
        }

        public void pageDown(bool animated)
        {
            // Scrolls by the viewport height in logical units; for example, a stored 450 at scale
            // 1.5 scrolls 300. The script runs without awaiting its result.
            var jsScript = String.Format("window.scrollBy( 0, {0} );", getViewport().height);
            _browser.EvaluateScriptAsync(jsScript);
        }

        public void pageUp(bool animated)
        {
            // Same distance as pageDown, negated inside the script text.
            var jsScript = String.Format("window.scrollBy( 0, -{0} );", getViewport().height);
            _browser.EvaluateScriptAsync(jsScript);
        }

        public void scrollTo(double x, double y, bool animated)
        {
            // InvariantCulture keeps a decimal point, so 12.5 is written as 12.5 and not as 12,5,
            // which in comma locales would give the script an extra argument.
            var jsScript = String.Format(CultureInfo.InvariantCulture, "window.scrollTo( {0}, {1} );", x, y);
            _browser.EvaluateScriptAsync(jsScript);
        }

        public void scrollBy(double x, double y, bool animated)
        {
            var jsScript = String.Format(CultureInfo.InvariantCulture, "window.scrollBy( {0}, {1} );", x, y);
            _browser.EvaluateScriptAsync(jsScript);
        }

        private void OnFrameLoaded(object sender, FrameLoadEndEventArgs e)
        {
            _extContext.log(TAG, String.Format("OnFrameLoaded({0},{1})", e.HttpStatusCode, e.Url));
            // Sub-frame loads are ignored; only the main frame sets _statusCode and starts the
            // source fetch.
            if (e.Frame.IsMain)
            {
                _statusCode = e.HttpStatusCode;

                // "complete" is dispatched only after _htmlSource has been replaced, so the host
                // sees the new source when it handles the event. The continuation runs off the
                // calling thread; a failed or cancelled read goes to the host's exception handler.
                _browser.GetSourceAsync().ContinueWith((taskHtml) =>
                {
                    try
                    {
                        _htmlSource = taskHtml.Result;
                        _extContext.dispatchEvent("complete", NativeWebViewEvent.formatWebViewForCompleteEvent(this, _browser.Address));
                    }
                    catch (Exception ex)
                    {
                        _extContext.handleException(ex);
                    }
                });
            }
        }

        /// <summary>
        /// Turns links blocked by the life span handler into linkBlocked events.
        /// </summary>
        private void OnLinkBlocked(object sender, string url)
        {
            _extContext.log(TAG, String.Format("OnLinkBlocked({0})", url));
            _extContext.dispatchEvent("linkBlocked", NativeWebViewEvent.formatWebViewForLocationChangeEvent(this, url));
        }

        private void OnBrowserAddressChanged(object sender, AddressChangedEventArgs e)
        {
            _extContext.log(TAG, String.Format("OnBrowserAddressChanged({0})", e.Address));
            // Each address change resets the status to -1 until the matching main-frame load ends,
            // then tells the host through locationChange.
            _statusCode = -1;
            _extContext.dispatchEvent("locationChange", NativeWebViewEvent.formatWebViewForLocationChangeEvent(this, e.Address));
        }

        private void OnBrowserTitleChanged(object sender, TitleChangedEventArgs e)
        {
            _extContext.log(TAG, String.Format("OnBrowserTitleChanged({0})", e.Title));
            // Cached so that getTitle can answer without asking the browser.
            _title = e.Title;
        }


        private void OnBrowserLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            _extContext.log(TAG, String.Format("OnBrowserLoadingStateChanged()"));
        }

        private void OnLoadError(object sender, LoadErrorEventArgs e)
        {
            _extContext.log(TAG, String.Format("OnLoadError([{0}:{1}])", e.ErrorCode, e.ErrorText));
            // Only main-frame errors other than Aborted reach the host, as an error event with the
            // numeric CefErrorCode and its text.
            if (e.Frame.IsMain && e.ErrorCode != CefErrorCode.Aborted)
            {
                _extContext.dispatchEvent("error", NativeWebViewEvent.formatWebViewForErrorEvent(this, (int)e.ErrorCode, e.ErrorText));
            }
        }

        private void OnBrowserInitialized(object sender, EventArgs e)
        {
            _extContext.log(TAG, String.Format("OnBrowserInitialized()"));
        }

        private void OnStatusMessage(object sender, StatusMessageEventArgs e)
        {
            _extContext.log(TAG, String.Format("OnStatusMessage({0})", e.Value));
        }

        /// <summary>
        /// These IDisplayHandler members only log, and those returning false leave the behaviour to
        /// CefSharp's default handling.
        /// </summary>
        public void OnAddressChanged(IWebBrowser chromiumWebBrowser, AddressChangedEventArgs addressChangedArgs)
        {
            _extContext.log(TAG, String.Format("OnAddressChanged()"));
        }

        public bool OnAutoResize(IWebBrowser chromiumWebBrowser, IBrowser browser, CefSharp.Structs.Size newSize)
        {
            _extContext.log(TAG, String.Format("OnAutoResize()"));
            return false;
        }

        public void OnTitleChanged(IWebBrowser chromiumWebBrowser, TitleChangedEventArgs titleChangedArgs)
        {
            _extContext.log(TAG, String.Format("OnTitleChanged()"));
        }

        public void OnFaviconUrlChange(IWebBrowser chromiumWebBrowser, IBrowser browser, IList<string> urls)
        {
            _extContext.log(TAG, String.Format("OnFaviconUrlChange()"));
        }

        public void OnFullscreenModeChange(IWebBrowser chromiumWebBrowser, IBrowser browser, bool fullscreen)
        {
            _extContext.log(TAG, String.Format("OnFullscreenModeChange()"));
        }

        public void OnLoadingProgressChange(IWebBrowser chromiumWebBrowser, IBrowser browser, double progress)
        {
            _extContext.log(TAG, String.Format("OnLoadingProgressChange()"));
        }

        public bool OnTooltipChanged(IWebBrowser chromiumWebBrowser, ref string text)
        {
            _extContext.log(TAG, String.Format("OnTooltipChanged()"));
            return false;
        }

        public void OnStatusMessage(IWebBrowser chromiumWebBrowser, StatusMessageEventArgs statusMessageArgs)
        {
            _extContext.log(TAG, String.Format("OnStatusMessage()"));
        }

        public bool OnConsoleMessage(IWebBrowser chromiumWebBrowser, ConsoleMessageEventArgs consoleMessageArgs)
        {
            _extContext.log(TAG, String.Format("OnConsoleMessage()"));
            return false;
        }

        public bool OnCursorChange(IWebBrowser chromiumWebBrowser, IBrowser browser, IntPtr cursor, CefSharp.Enums.CursorType type, CefSharp.Structs.CursorInfo customCursorInfo)
        {
            return false;
        }
    }
}
