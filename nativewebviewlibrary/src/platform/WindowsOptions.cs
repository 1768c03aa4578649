/*
 * Windows-only CEF settings. Defaults are remote debugging port -1, an empty cachePath and empty
 * argument-key and argument-value lists; ToString reports only cachePath.
 */
using System.Collections;

namespace nativewebviewlibrary.platform
{
    public class WindowsOptions
    {
        public bool persistSessionCookies;
        public int remoteDebuggingPort = -1;
        /// <summary>
        /// Keys and values are held in two separate lists, and nothing here keeps their lengths
        /// equal.
        /// </summary>
        public ArrayList commandLineArgKeys;
        public ArrayList commandLineArgValues;
        public string cachePath = "";

        public WindowsOptions()
        {
            commandLineArgKeys = new ArrayList();
            commandLineArgValues = new ArrayList();
        }

        public override string ToString()
        {
            return string.Format( "[cachePath: {0}]", cachePath);
        }
    }
}
