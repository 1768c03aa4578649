/*
 * Process-wide setup for the embedded Chromium runtime. It locates the packaged browser
 * subprocess, applies one CefSettings built from NativeWebViewOptions on the first init, and keeps
 * those options in a static field that CefWebView reads for the user agent. A view can be created
 * only where isSupported finds the subprocess, and dispose shuts the runtime down.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Forms.Integration;
using CefSharp;
using CefSharp.WinForms;
using nativewebviewlibrary.utils;

namespace nativewebviewlibrary.cef
{
    public class CefWebViewController
    {
        public static NativeWebViewOptions options;

        public static bool isSupported()
        {
            return File.Exists(getResourcesDirPath() + "\\CefSharp.BrowserSubprocess.exe");
        }

        public static bool isInitialised()
        {
            return isSupported() && Cef.IsInitialized;
        }

        /// <summary>
        /// Only the first call configures the runtime; once Cef.IsInitialized is true, later calls
        /// return false and their options are ignored. Throws when the subprocess is missing.
        /// </summary>
        public static bool init(NativeWebViewOptions options)
        {

            if (isSupported())
            {
                if (!Cef.IsInitialized)
                {
                    if (options == null)
                        options = new NativeWebViewOptions();
                    CefWebViewController.options = options;
                    CefSettings settings = new CefSettings();
                    settings.BrowserSubprocessPath = getResourcesDirPath() + "\\CefSharp.BrowserSubprocess.exe";
                    settings.ResourcesDirPath = getResourcesDirPath();
                    settings.PersistSessionCookies = options.windows.persistSessionCookies;
                    // -1 means no remote debugging port is set.
                    if (options.windows.remoteDebuggingPort != -1)
                    {
                        settings.RemoteDebuggingPort = options.windows.remoteDebuggingPort;
                    }
                    if (!String.IsNullOrWhiteSpace(options.windows.cachePath))
                    {
                        Directory.CreateDirectory(options.windows.cachePath);
                        settings.CachePath = options.windows.cachePath;
                        settings.LogFile = options.windows.cachePath + "\\debug.log";
                    }
                    settings.LogSeverity = LogSeverity.Verbose;
                    if (options.userAgent != null && options.userAgent.Length > 0)
                    {
                        settings.UserAgent = options.userAgent;
                    }

                    // Automatic shutdown at process exit is turned off, so dispose has to call
                    // Cef.Shutdown.
                    CefSharpSettings.ShutdownOnExit = false;

                    // Keys and values are paired by index, and the loop stops at the shorter list;
                    // for example, three keys and two values add two arguments.
                    for (var i = 0; i < options.windows.commandLineArgKeys.Count; i++)
                    {
                        if (i == options.windows.commandLineArgValues.Count)
                            break;

                        Console.WriteLine($"commandlinearg: {(string)options.windows.commandLineArgKeys[i]} = {(string)options.windows.commandLineArgValues[i]}");
                        settings.CefCommandLineArgs.Add((string)options.windows.commandLineArgKeys[i], (string)options.windows.commandLineArgValues[i]);
                    }

                    return Cef.Initialize(settings);
                }
            }
            else
            {
                throw new Exception("CefWebView not supported");
            }

            return false;
        }

       public static void dispose()
        {
            Cef.Shutdown();
        }

        /// <summary>
        /// Returns the first package subfolder whose META-INF\ANE\Windows-x86-64 folder (64-bit
        /// process) or Windows-x86 folder holds the subprocess executable. Returns "" when none
        /// matches or the package folder is missing.
        /// </summary>
        private static string getResourcesDirPath()
        {
            string extensionPackagePath = FREPathUtils.getExtensionPackagePath();
            var platformFolder = Environment.Is64BitProcess ? "x86-64" : "x86";
            foreach (var path in Directory.Exists(extensionPackagePath) ? Directory.GetDirectories(extensionPackagePath) : new string[0])
            {
                if (File.Exists(path + "\\META-INF\\ANE\\Windows-" + platformFolder + "\\CefSharp.BrowserSubprocess.exe"))
                {
                    return path + "\\META-INF\\ANE\\Windows-" + platformFolder;
                }
            }
            return "";
        }
    }
}
