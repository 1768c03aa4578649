// Stand-in for AIR's adl, which can't be had here. Like adl it takes the extensions' folder with
// -extdir, reads the extension's descriptor, loads its library and calls the initializer that the
// descriptor names; then it creates one context and calls the context's functions as an app would.
// Input, one call a line: a function name, then a JSON array of arguments (`webView_stop [1]`).
// Output: each result (`version = "..."`), each status event as it arrives (`event <code> <level>`),
// and what a call throws. At the end of input it calls the context's, then the extension's finalizer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Web.Script.Serialization;
using System.Xml.Linq;

static unsafe class Launcher
{
    const string FRE = "FlashRuntimeExtensions";
    const string Platform = "Windows-x86-64";

    [DllImport(FRE)] static extern int FRENewObjectFromBool(uint value, void** result);
    [DllImport(FRE)] static extern int FRENewObjectFromDouble(double value, void** result);
    [DllImport(FRE)] static extern int FRENewObjectFromUTF8(uint length, byte[] value, void** result);
    [DllImport(FRE)] static extern int FRENewObject(string className, uint argc, void** argv, void** result, void** thrown);
    [DllImport(FRE)] static extern int FRESetObjectProperty(void* target, byte[] name, void* value, void** thrown);
    [DllImport(FRE)] static extern int FRESetArrayElementAt(void* array, uint index, void* value);
    [DllImport(FRE)] static extern int FREGetObjectType(void* value, int* type);
    [DllImport(FRE)] static extern int FREGetObjectAsBool(void* value, uint* result);
    [DllImport(FRE)] static extern int FREGetObjectAsDouble(void* value, double* result);
    [DllImport(FRE)] static extern int FREGetObjectAsUTF8(void* value, uint* length, byte** result);
    [DllImport(FRE)] static extern void FRESetStatusEventListener(StatusEventListener listener);

    delegate void StatusEventListener(IntPtr ctx, byte* code, byte* level);

    struct FRENamedFunction
    {
        public byte* name;
        public void* functionData;
        public void* function; // Mono can't lay out a field of function pointer type
    }

    static readonly object output = new object();
    // Kept in a field, so that it lives as long as the runtime may call it.
    static readonly StatusEventListener listener = (ctx, code, level) => print("event " + text(code) + " " + text(level));

    /// <summary>
    /// Unlike adl, which takes an application descriptor and runs the app's SWF, this takes only
    /// -extdir, uses the first folder named *.ane in it and calls nothing but that extension.
    /// </summary>
    static int Main(string[] args)
    {
        int extdir = Array.IndexOf(args, "-extdir");
        string ane = extdir < 0 || extdir + 1 == args.Length ? null : Directory.GetDirectories(args[extdir + 1], "*.ane").FirstOrDefault();
        if (ane == null)
        {
            Console.Error.WriteLine("usage: launcher.exe -extdir <folder holding <id>.ane>");
            return 2;
        }
        XElement platform = XElement.Load(Path.Combine(ane, "META-INF/ANE/extension.xml")).Descendants()
            .First(e => e.Name.LocalName == "platform" && (string)e.Attribute("name") == Platform);
        Func<string, string> setting = name => platform.Descendants().First(e => e.Name.LocalName == name).Value.Trim();
        // Loads the native library as a managed assembly and finds Module1's initializer and
        // finalizer by method name through reflection, where AIR loads a native DLL and takes the
        // named functions from its exports.
        Type module = Assembly.LoadFile(Path.GetFullPath(Path.Combine(ane, "META-INF/ANE", Platform, setting("nativeLibrary")))).GetType("Module1", true);
        FRESetStatusEventListener(listener);

        void* extData = null, ctxInitializer = null, ctxFinalizer = null;
        ((delegate*<void**, void**, void**, void>)pointer(module, setting("initializer")))(&extData, &ctxInitializer, &ctxFinalizer);
        // The context handle is a one-byte allocation made here, and the context type is passed as
        // null, where AIR supplies its own FREContext and the type string the app chose.
        void* ctx = Marshal.AllocHGlobal(1).ToPointer();
        uint count = 0;
        FRENamedFunction* table = null;
        ((delegate*<void*, byte*, void*, uint*, FRENamedFunction**, void>)ctxInitializer)(extData, null, ctx, &count, &table);

        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            line = line.Trim();
            int space = line.IndexOf(' ');
            string name = space < 0 ? line : line.Substring(0, space);
            if (name.Length == 0)
                continue;
            try
            {
                var arguments = space < 0 ? new object[0] : (object[])new JavaScriptSerializer().DeserializeObject(line.Substring(space + 1));
                void** argv = stackalloc void*[arguments.Length];
                for (int i = 0; i < arguments.Length; i++)
                    argv[i] = toFREObject(arguments[i]);
                uint found = 0;
                while (found < count && text(table[found].name) != name)
                    found++;
                if (found == count)
                    throw new MissingMethodException("the extension has no function " + name);
                print(name + " = " + describe(((delegate*<void*, void*, uint, void**, void*>)table[found].function)(ctx, table[found].functionData, (uint)arguments.Length, argv)));
            }
            catch (Exception e)
            {
                print(name + " threw " + e.GetType().Name + ": " + e.Message);
            }
        }

        try
        {
            ((delegate*<void*, void>)ctxFinalizer)(ctx);
            print("context finalized");
            ((delegate*<void*, void>)pointer(module, setting("finalizer")))(extData);
            print("extension finalized");
        }
        catch (Exception e)
        {
            print("finalizer threw " + e.GetType().Name + ": " + e.Message);
        }
        return 0;
    }

    static void* pointer(Type module, string method)
    {
        return module.GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).MethodHandle.GetFunctionPointer().ToPointer();
    }

    static void print(string line)
    {
        lock (output)
        {
            Console.WriteLine(line);
        }
    }

    static string text(byte* utf8)
    {
        int length = 0;
        while (utf8[length] != 0)
            length++;
        return Encoding.UTF8.GetString(utf8, length);
    }

    static byte[] utf8(string value)
    {
        return Encoding.UTF8.GetBytes(value + "\0");
    }

    /// <summary>
    /// JSON values as the ActionScript values an app would pass: null, Boolean, Number, String,
    /// Array and Object.
    /// </summary>
    static void* toFREObject(object value)
    {
        void* result = null;
        if (value is bool flag)
            FRENewObjectFromBool(flag ? 1u : 0u, &result);
        else if (value is string s)
            FRENewObjectFromUTF8((uint)Encoding.UTF8.GetByteCount(s), utf8(s), &result);
        else if (value is object[] array)
        {
            FRENewObject("Array", 0, null, &result, null);
            for (int i = 0; i < array.Length; i++)
                FRESetArrayElementAt(result, (uint)i, toFREObject(array[i]));
        }
        else if (value is Dictionary<string, object> properties)
        {
            FRENewObject("Object", 0, null, &result, null);
            foreach (var property in properties)
                FRESetObjectProperty(result, utf8(property.Key), toFREObject(property.Value), null);
        }
        else if (value != null)
            FRENewObjectFromDouble(Convert.ToDouble(value, CultureInfo.InvariantCulture), &result);
        return result;
    }

    static string describe(void* value)
    {
        int type;
        if (value == null || FREGetObjectType(value, &type) != 0)
            return "null";
        switch (type)
        {
            case 7:
                uint flag;
                FREGetObjectAsBool(value, &flag);
                return flag != 0 ? "true" : "false";
            case 1:
                double number;
                FREGetObjectAsDouble(value, &number);
                return number.ToString(CultureInfo.InvariantCulture);
            case 2:
                uint length;
                byte* utf8;
                FREGetObjectAsUTF8(value, &length, &utf8);
                return new JavaScriptSerializer().Serialize(Encoding.UTF8.GetString(utf8, (int)length));
        }
        return "[object]";
    }
}
