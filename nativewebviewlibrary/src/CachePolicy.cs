/*
 * Integer cache modes read by CefResourceRequestHandler; only LOAD_CACHE_ONLY there alters request
 * flags.
 */
namespace nativewebviewlibrary
{
    public class CachePolicy
    {
        public const int LOAD_DEFAULT = -1;
        public const int LOAD_CACHE_ELSE_NETWORK = 1;
        public const int LOAD_NO_CACHE = 2;
        public const int LOAD_CACHE_ONLY = 3;
    }
}
