/*
 * Checks library classes directly, without the launcher, by handing them small fakes of the
 * browser, window, menu and view interfaces. The popup test drives CefLifeSpanHandler with each
 * link-target action; the filter tests push UTF-8 text through FindReplaceResponseFilter in chunks
 * and through small output buffers; the rest check the context menu handler and the event JSON.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using CefSharp;
using nativewebviewlibrary;
using nativewebviewlibrary.cef;
using nativewebviewlibrary.events;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NativeWebView.Tests
{
    /// <summary>
    /// The rules that the web view's jobs rest on, in the library's own classes.
    /// </summary>
    public class LibraryTests
    {
        [Fact]
        public void onBeforePopupFollowsLinkTargetAction()
        {
            var blocked = new List<string>();
            var browser = new Browser();
            // A true result cancels the popup; BLOCK also reports the URL through OnBlocked.
            Assert.True(popup(LinkTargetAction.BLOCK, "http://example.com/a", browser, blocked));
            Assert.Equal(new[] { "http://example.com/a" }, blocked);

            // CURRENT_WEBVIEW loads the popup's URL into the calling browser instead.
            Assert.True(popup(LinkTargetAction.CURRENT_WEBVIEW, "http://example.com/b", browser, blocked));
            Assert.Equal("http://example.com/b", browser.loaded);

            // Not a scheme that goes to the shell, so nothing opens; the popup is still cancelled.
            Assert.True(popup(LinkTargetAction.SYSTEM_BROWSER, "ftp://example.com/c", browser, blocked));

            // DEFAULT lets the popup open: the result is false, and neither the blocked list nor
            // the loaded URL changes.
            Assert.False(popup(LinkTargetAction.DEFAULT, "http://example.com/d", browser, blocked));
            Assert.Single(blocked);
            Assert.Equal("http://example.com/b", browser.loaded);
        }

        /// <summary>
        /// Each call gets a fresh handler, but the blocked list is shared, so URLs from earlier
        /// calls stay in it; most arguments are null or defaults.
        /// </summary>
        static bool popup(string action, string url, Browser browser, List<string> blocked)
        {
            var handler = new CefLifeSpanHandler(new WebViewOptions { linkTargetAction = action });
            handler.OnBlocked += (sender, blockedUrl) => blocked.Add(blockedUrl);
            bool noJavascriptAccess = false;
            IWebBrowser newBrowser;
            return handler.OnBeforePopup(browser, null, null, url, "_blank", default(WindowOpenDisposition), true, null, new WindowInfo(), null, ref noJavascriptAccess, out newBrowser);
        }

        [Fact]
        public void filterReplacesBothQuoteStyles()
        {
            // Both quote styles in one chunk, with a buffer far larger than the output.
            Assert.Equal("<a target=\"_self\">x</a><a target='_self'>y</a>", filter(4096, "<a target=\"_blank\">x</a><a target='_blank'>y</a>"));
        }

        /// <summary>
        /// The key is split over three chunks, so the filter must keep a partial match from one
        /// call to the next.
        /// </summary>
        [Fact]
        public void filterReplacesKeySplitAcrossChunks()
        {
            // An output buffer of 8 bytes also makes the filter hand on its output over several calls.
            Assert.Equal("<a target=\"_self\" href=x>", filter(8, "<a targ", "et=\"_bl", "ank\" href=x>"));
        }

        /// <summary>
        /// The accented letters take two bytes each in UTF-8 and must come through byte for byte.
        /// </summary>
        [Fact]
        public void filterPassesOtherTextThroughUnchanged()
        {
            // The body ends with only the start of a key, which is then plain text.
            Assert.Equal("héllo wörld target=\"_bl", filter(4096, "héllo wörld", " target=\"_bl"));
        }

        /// <summary>
        /// Feeds one chunk per Filter call, then calls with no input until the status leaves
        /// NeedMoreData, capped at 100 calls so a filter that never finishes fails the Done check
        /// instead of hanging.
        /// </summary>
        static string filter(int outputSize, params string[] chunks)
        {
            var filter = new FindReplaceResponseFilter(new Dictionary<string, string> {
                { "target=\"_blank\"", "target=\"_self\"" },
                { "target='_blank'", "target='_self'" }
            });
            var body = new MemoryStream();
            var status = FilterStatus.NeedMoreData;
            foreach (string chunk in chunks)
                status = filterStep(filter, Encoding.UTF8.GetBytes(chunk), body, outputSize);
            for (int call = 0; status == FilterStatus.NeedMoreData && call < 100; call++)
                status = filterStep(filter, null, body, outputSize);
            Assert.Equal(FilterStatus.Done, status);
            return Encoding.UTF8.GetString(body.ToArray());
        }

        static FilterStatus filterStep(FindReplaceResponseFilter filter, byte[] data, MemoryStream body, int outputSize)
        {
            // A MemoryStream over a fixed array cannot grow, so writing past outputSize throws;
            // ToArray returns the whole array, which is why only dataOutWritten bytes are kept.
            var dataOut = new MemoryStream(new byte[outputSize]);
            long dataInRead, dataOutWritten;
            var status = filter.Filter(data == null ? null : new MemoryStream(data), out dataInRead, dataOut, out dataOutWritten);
            // Each call must consume all the input it is given; a null input counts as zero bytes.
            Assert.Equal(data == null ? 0 : data.Length, dataInRead);
            body.Write(dataOut.ToArray(), 0, (int)dataOutWritten);
            return status;
        }

        [Fact]
        public void contextMenuHasNoItems()
        {
            var model = new MenuModel();
            // Every argument but the model is null; the model starts with 5 items and only Clear
            // sets the count to 0.
            new CefContextMenuHandler().OnBeforeContextMenu(null, null, null, null, model);
            Assert.Equal(0, model.count);
        }

        [Fact]
        public void eventsFormatViewAsJson()
        {
            var view = new WebView();
            // The fake view's identifier is always 3; DeepEquals ignores key order and whitespace.
            assertJson(new JObject { ["id"] = 3, ["currentURL"] = "http://a/", ["requestURL"] = "http://b/", ["uuid"] = "u-1" },
                NativeWebViewEvent.formatWebViewForLocationChangingEvent(view, "http://a/", "http://b/", "u-1"));
            assertJson(new JObject { ["id"] = 3, ["errorCode"] = -105, ["error"] = "not resolved" },
                NativeWebViewEvent.formatWebViewForErrorEvent(view, -105, "not resolved"));
            // A null view gives an empty JSON object.
            Assert.Equal("{}", NativeWebViewEvent.formatWebViewForErrorEvent(null, -105, "not resolved"));
        }

        static void assertJson(JObject expected, string actual)
        {
            // The actual string is the failure message, so a mismatch shows what was produced.
            Assert.True(JToken.DeepEquals(expected, JObject.Parse(actual)), actual);
        }

        class Browser : IWebBrowser
        {
            /// <summary>
            /// The last URL passed to Load, or null if none was.
            /// </summary>
            public string loaded;

            public void Load(string url)
            {
                loaded = url;
            }
        }

        class WindowInfo : IWindowInfo
        {
            public int Width { get; set; }
            public int Height { get; set; }
        }

        class MenuModel : IMenuModel
        {
            /// <summary>
            /// Starts non-zero, so a count of zero proves Clear was called.
            /// </summary>
            public int count = 5;

            public bool Clear()
            {
                count = 0;
                return true;
            }
        }

        class WebView : IWebView
        {
            public int identifier
            {
                get { return 3; }
            }

            public void create(int identifier, ViewRect viewport, WebViewOptions options) { }
            public void dispose() { }
            public bool getVisible() { return true; }
            public void historyBack() { }
            public void historyForward() { }
            public void stop() { }
            public void reload() { }
            public void drawViewPortToBitmapData() { }
        }
    }
}
