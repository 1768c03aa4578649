/*
 * Finds where AIR native extension packages live by inspecting the process command line. isADL
 * reports whether an -extdir argument is present. getExtensionPackagePath prefers the directory
 * given after that argument, otherwise a folder next to the executable.
 */
using System;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography.X509Certificates;

namespace nativewebviewlibrary.utils
{
    public class FREPathUtils
    {
        public static Boolean isADL()
        {
            String[] args = Environment.GetCommandLineArgs();
            for (int i = 0; i < args.Length; i++)
            {
                // Exact, case-sensitive match against each argument.
                if (args[i].Equals("-extdir"))
                {
                    return true;
                }
            }
            return false;
        }

        public static String getExtensionPackagePath()
        {
            String extensionPackagePath = "";

            try {
                /**
                 * Get the extension directories
                 * - supplied in the -extdir arguments or by searching for the directory in the
                 * calling executable path
                 */
                {
                    String[] args = Environment.GetCommandLineArgs();
                    Boolean haveExtDir = false;
                    for (int a = 0; a < args.Length; a++)
                    {
                        if (args[a].Equals("-extdir"))
                        {
                            haveExtDir = true;
                            // Takes the argument after -extdir; if -extdir is the last argument,
                            // the index throws and the catch returns an empty string.
                            extensionPackagePath = args[a+1];
                            extensionPackagePath.Replace("/", "\\");
                            break;
                        }
                    }

                    if (haveExtDir)
                    {
                        // A relative path resolves against the current working directory; if this
                        // throws, the unresolved argument is returned.
                        extensionPackagePath = System.IO.Path.GetFullPath(extensionPackagePath);
                    }
                    else
                    {
                        // MainModule can be null or can throw; either way the result stays empty.
                        String appPath = Process.GetCurrentProcess().MainModule?.FileName;
                        if (!String.IsNullOrEmpty(appPath))
                        {
                            // For an executable in folder D, this yields
                            // D\META-INF\AIR\extensions.
                            extensionPackagePath = System.IO.Path.GetDirectoryName(appPath) + "\\META-INF\\AIR\\extensions";
                        }
                    }
                }
            } catch (Exception)
            {}

            return extensionPackagePath;
        }

        public static Boolean extensionPackageContainsFile(String filename)
        {
            return false;
        }
    }
}
