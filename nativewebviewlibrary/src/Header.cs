/*
 * Name-value pair that CefResourceRequestHandler writes onto each outgoing request.
 */
namespace nativewebviewlibrary
{
    public class Header
    {
        public string name;
        public string value;
    }
}
