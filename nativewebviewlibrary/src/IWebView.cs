namespace nativewebviewlibrary
{
    /// <summary>
    /// A web view as the controller, the extension functions and the event formatters call it.
    /// </summary>
    public interface IWebView
    {
        int identifier { get; }

        void create(int identifier, ViewRect viewport, WebViewOptions options);

        void dispose();

        bool getVisible();

        void historyBack();

        void historyForward();

        void stop();

        void reload();

        void drawViewPortToBitmapData();
    }
}
