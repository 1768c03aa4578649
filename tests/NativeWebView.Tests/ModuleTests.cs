/*
 * Calls the private static GetAssembly of the bridge's Module1 through reflection against a
 * throwaway extensions folder laid out as extension/META-INF/ANE/Windows-x86-64. The test expects
 * it to load a library found in any extension's folder and to return null for a name found in
 * none.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace NativeWebView.Tests
{
    /// <summary>
    /// The bridge's assembly resolver, which finds the libraries in the extensions' folders.
    /// </summary>
    public class ModuleTests
    {
        [Fact]
        public void getAssemblySearchesExtensionFolders()
        {
            string extdir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string platform = Path.Combine(extdir, "b.ane", "META-INF", "ANE", "Windows-x86-64");
            // An extension folder without the library, which the search must pass over.
            Directory.CreateDirectory(Path.Combine(extdir, "a.ane", "META-INF", "ANE", "Windows-x86-64"));
            Directory.CreateDirectory(platform);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "nativewebviewlibrary.dll"), Path.Combine(platform, "nativewebviewlibrary.dll"));

            Assert.Equal("nativewebviewlibrary", getAssembly(extdir, "nativewebviewlibrary.dll").GetName().Name);
            Assert.Null(getAssembly(extdir, "missing.dll"));
            Directory.Delete(extdir, true);
        }

        static Assembly getAssembly(string baseDir, string dllName)
        {
            // The method is non-public, so it is looked up with the Static and NonPublic flags.
            MethodInfo method = Assembly.Load("NativeWebViewANE").GetType("Module1", true).GetMethod("GetAssembly", BindingFlags.Static | BindingFlags.NonPublic);
            return (Assembly)method.Invoke(null, new object[] { baseDir, dllName });
        }
    }
}
