/*
 * Runs the built extension end to end: each test starts launcher.exe under Mono with an -extdir
 * folder, writes calls to its stdin one per line and checks the text it prints. A background
 * reader fills a list guarded by its own lock; waitFor reads it while the launcher runs, and
 * finish closes stdin and reads it after exit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace NativeWebView.Tests
{
    /// <summary>
    /// The jobs as an app meets them: the built extension, started by the AIR stand-in's launcher
    /// from its -extdir folder, called through the function table.
    /// </summary>
    public class LauncherTests
    {
        /// <summary>
        /// Found once when the class is first used; if no build exists, every test in the class
        /// fails with a TypeInitializationException.
        /// </summary>
        static readonly string Build = findBuild();
        /// <summary>
        /// A regex: the brace is escaped because it is a metacharacter, and \s* spans line breaks
        /// in the output, which is joined with \n.
        /// </summary>
        const string Initialised = "event initialised \\{\\s*\"success\": ";

        [Fact]
        public void startCallsByNameAndFinalizes()
        {
            string output = run(Path.Combine(Build, "ext"), "isSupported", "version");
            Assert.Contains("isSupported = true", output);
            Assert.Contains("version = \"0.0.0-stand-in\"", output);
            // The output has no trailing newline, so this holds only when these are the last two
            // lines printed.
            Assert.EndsWith("context finalized\nextension finalized", output);
        }

        [Fact]
        public void initialisePlatformAppliesOptionsOnce()
        {
            string cachePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            using (var launcher = new Launcher(Path.Combine(Build, "ext")))
            {
                launcher.call("initialisePlatform [{\"userAgent\": \"TestAgent/1\", \"windows\": {\"cachePath\": \"" + cachePath +
                    "\", \"commandLineArgKeys\": [\"k1\", \"k2\"], \"commandLineArgValues\": [\"v1\", \"v2\"]}}]");
                // The pattern matches either result, so the first call is done before the second
                // is sent; the Matches below checks it was true.
                launcher.waitFor(Initialised);
                launcher.call("initialisePlatform [{}]");
                // The second initialisation is expected to report false; the returned output still
                // holds the first call's lines.
                string output = launcher.waitFor(Initialised + "false");

                Assert.Matches(Initialised + "true", output);
                Assert.Contains("event extension:log NativeWebViewController::initialisePlatform([ userAgent: TestAgent/1, windows: [cachePath: " + cachePath + "]])", output);
                Assert.Contains("commandlinearg: k1 = v1\ncommandlinearg: k2 = v2", output);
                Assert.True(Directory.Exists(cachePath));
            }
            Directory.Delete(cachePath, true);
        }

        [Fact]
        public void initialisePlatformWithoutSubprocessReportsError()
        {
            string extdir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // A private copy, so deleting the subprocess executable leaves the shared build
            // intact.
            copy(Path.Combine(Build, "ext"), extdir);
            foreach (string placeholder in Directory.GetFiles(extdir, "CefSharp.BrowserSubprocess.exe", SearchOption.AllDirectories))
                File.Delete(placeholder);
            using (var launcher = new Launcher(extdir))
            {
                launcher.call("initialisePlatform [{}]");
                string output = launcher.waitFor("event extension:error CefWebView not supported");
                Assert.Contains("event extension:log ERROR::CefWebView not supported", output);
                Assert.DoesNotMatch(Initialised, output);
            }
            Directory.Delete(extdir, true);
        }

        [Fact]
        public void webViewFunctionsIgnoreUnknownId()
        {
            // Id 7 is never created, so every call meets an unknown view.
            string[] functions = { "webView_dispose", "webView_historyBack", "webView_historyForward", "webView_stop", "webView_reload", "webView_drawViewPortToBitmapData" };
            var calls = new List<string> { "webView_get_visible [7]" };
            foreach (string function in functions)
                calls.Add(function + " [7]");
            string output = run(Path.Combine(Build, "ext"), calls.ToArray());

            Assert.Contains("webView_get_visible = false", output);
            foreach (string function in functions)
                Assert.Contains(function + " = null", output);
            Assert.Contains("event extension:log NativeWebViewController::disposeWebView( 7 )", output);
            Assert.DoesNotContain("threw", output);
            Assert.DoesNotContain("extension:error", output);
        }

        [Fact]
        public void removeAllCookiesLogsToApp()
        {
            string output = run(Path.Combine(Build, "ext"), "cookieManager_removeAllCookies");
            Assert.Contains("cookieManager_removeAllCookies = null", output);
            Assert.Contains("event extension:log CookieManager::removeAllCookies()", output);
            Assert.DoesNotContain("extension:error", output);
        }

        /// <summary>
        /// Sends every call before reading anything; finish then returns the whole output once the
        /// launcher exits.
        /// </summary>
        static string run(string extdir, params string[] calls)
        {
            using (var launcher = new Launcher(extdir))
            {
                foreach (string call in calls)
                    launcher.call(call);
                return launcher.finish();
            }
        }

        static void copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string folder in Directory.GetDirectories(from))
                copy(folder, Path.Combine(to, Path.GetFileName(folder)));
        }

        /// <summary>
        /// Walks from the test binaries' folder up to the root and returns the build folder of the
        /// first ancestor holding build/air/launcher.exe.
        /// </summary>
        static string findBuild()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "build", "air", "launcher.exe")))
                    return Path.Combine(dir.FullName, "build");
            }
            throw new FileNotFoundException("build/air/launcher.exe: build the solution first");
        }

        /// <summary>
        /// The launcher as a child process: calls go to its stdin, its stdout is collected line by line.
        /// </summary>
        sealed class Launcher : IDisposable
        {
            readonly Process _process;
            readonly List<string> _lines = new List<string>();
            /// <summary>
            /// Set when the reader gets a null line, which marks the end of stdout, so waitFor
            /// stops waiting for text that cannot come.
            /// </summary>
            bool _ended;

            public Launcher(string extdir)
            {
                var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Build, "air", "launcher.exe") + "\" -extdir \"" + extdir + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                };
                // Makes Mono match file paths without regard to case and accept backslash
                // separators.
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                _process = Process.Start(start);
                // Runs on a reader thread for each line; PulseAll wakes a sleeping waitFor so it
                // rechecks its pattern.
                _process.OutputDataReceived += (sender, e) =>
                {
                    lock (_lines)
                    {
                        if (e.Data != null)
                            _lines.Add(e.Data);
                        else
                            _ended = true;
                        Monitor.PulseAll(_lines);
                    }
                };
                // Reading starts only after the handler is attached, so no line is raised before
                // anyone listens.
                _process.BeginOutputReadLine();
            }

            /// <summary>
            /// Callers must hold the lock on _lines, because the reader thread adds to the list.
            /// </summary>
            string output
            {
                get { return string.Join("\n", _lines); }
            }

            public void call(string line)
            {
                _process.StandardInput.WriteLine(line);
                // Without the flush the line could sit in the writer's buffer while the test waits
                // for its answer.
                _process.StandardInput.Flush();
            }

            /// <summary>
            /// The 30 seconds cover the whole wait, not each sleep: after 12 seconds the next Wait
            /// gets at most 18. The pattern is tried on all output so far, so text printed before
            /// the call also counts; the assertion fails once time runs out or stdout ends without
            /// a match.
            /// </summary>
            public string waitFor(string pattern)
            {
                var deadline = DateTime.UtcNow.AddSeconds(30);
                lock (_lines)
                {
                    while (!Regex.IsMatch(output, pattern))
                    {
                        var left = deadline - DateTime.UtcNow;
                        Assert.True(left > TimeSpan.Zero && !_ended, "no " + pattern + " in:\n" + output);
                        Monitor.Wait(_lines, left);
                    }
                    return output;
                }
            }

            public string finish()
            {
                _process.StandardInput.Close();
                Assert.True(_process.WaitForExit(30000), "the launcher did not end:\n" + output);
                // The overload without a timeout also waits for the asynchronous stdout reading to
                // finish, so late lines are not lost.
                _process.WaitForExit();
                lock (_lines)
                {
                    return output;
                }
            }

            public void Dispose()
            {
                // Kills a launcher that is still running, as after tests that never close its
                // input or that stop at a failed assertion.
                if (!_process.HasExited)
                    _process.Kill();
                _process.Dispose();
            }
        }
    }
}
