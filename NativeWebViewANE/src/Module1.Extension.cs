using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// The extension's start: the initializer that AIR calls when it loads the extension, the context
/// initializer with the function table, and the functions that read the app's objects.
/// </summary>
internal unsafe partial class Module1
{
    // The slots for AIR's FREContextInitializer and FREContextFinalizer are void**, since Mono
    // can't compile pointers to function pointer types.
    internal static void NativeWebViewExtInitializer(void** extDataToSet, void** ctxInitializerToSet, void** ctxFinalizerToSet)
    {
        // The resolver comes first, so that the library's assemblies load from the extension's
        // own folder when the context initializer first touches them.
        RegisterAssemblyResolver();
        *extDataToSet = null;
        *ctxInitializerToSet = (delegate*<void*, byte*, void*, uint*, FRENamedFunction**, void>)&nativewebview_contextInitializer;
        *ctxFinalizerToSet = (delegate*<void*, void>)&nativewebview_contextFinalizer;
    }

    internal static void nativewebview_contextInitializer(void* extData, byte* ctxType, void* ctx, uint* numFunctionsToSet, FRENamedFunction** functionsToSet)
    {
        InitController(ctx);
        // AIR reads the table for as long as the context lives, so it is kept in unmanaged memory.
        const int @count = 12;
        var @table = (FRENamedFunction*)Marshal.AllocHGlobal(sizeof(FRENamedFunction) * @count);
        var @entry = @table;
        setFunction(@entry++, "isSupported", &nativewebview_isSupportedFunction);
        setFunction(@entry++, "version", &nativewebview_versionFunction);
        setFunction(@entry++, "initialisePlatform", &nativewebview_initialisePlatformFunction);
        setFunction(@entry++, "createWebView", &nativewebview_createWebViewFunction);
        setFunction(@entry++, "webView_dispose", &nativewebview_webView_disposeFunction);
        setFunction(@entry++, "webView_get_visible", &nativewebview_webView_get_visibleFunction);
        setFunction(@entry++, "webView_historyBack", &nativewebview_webView_historyBackFunction);
        setFunction(@entry++, "webView_historyForward", &nativewebview_webView_historyForwardFunction);
        setFunction(@entry++, "webView_stop", &nativewebview_webView_stopFunction);
        setFunction(@entry++, "webView_reload", &nativewebview_webView_reloadFunction);
        setFunction(@entry++, "webView_drawViewPortToBitmapData", &nativewebview_webView_drawViewPortToBitmapDataFunction);
        setFunction(@entry++, "cookieManager_removeAllCookies", &nativewebview_cookieManager_removeAllCookiesFunction);
        *numFunctionsToSet = @count;
        *functionsToSet = @table;
    }

    internal static void setFunction(FRENamedFunction* @entry, string @name, delegate*<void*, void*, uint, void**, void*> @function)
    {
        @entry->name = (byte*)Marshal.StringToHGlobalAnsi(@name);
        @entry->functionData = null;
        @entry->function = @function;
    }

    /// <summary>
    /// argv[0] is the app's options object. Properties that it lacks keep the defaults of
    /// NativeWebViewOptions.
    /// </summary>
    internal static void* nativewebview_initialisePlatformFunction(void* ctx, void* funcData, uint @argc, void** @argv)
    {
        var @options = new nativewebviewlibrary.NativeWebViewOptions();
        var @windows = getProperty(@argv[0], "windows");
        @options.userAgent = asString(getProperty(@argv[0], "userAgent"), @options.userAgent);
        @options.windows.persistSessionCookies = asBool(getProperty(@windows, "persistSessionCookies"), @options.windows.persistSessionCookies);
        @options.windows.remoteDebuggingPort = asInt(getProperty(@windows, "remoteDebuggingPort"), @options.windows.remoteDebuggingPort);
        @options.windows.cachePath = asString(getProperty(@windows, "cachePath"), @options.windows.cachePath);
        @options.windows.commandLineArgKeys = asStrings(getProperty(@windows, "commandLineArgKeys"), @options.windows.commandLineArgKeys);
        @options.windows.commandLineArgValues = asStrings(getProperty(@windows, "commandLineArgValues"), @options.windows.commandLineArgValues);
        nativewebviewns.NativeWebViewInterface.controller.initialisePlatform(@options);
        return null;
    }

    /// <summary>
    /// argv[0] is the viewport (x, y, width, height), argv[1] the view's options. Returns the new
    /// view's id, or -1 when none was created.
    /// </summary>
    internal static void* nativewebview_createWebViewFunction(void* ctx, void* funcData, uint @argc, void** @argv)
    {
        var @viewport = new nativewebviewlibrary.ViewRect
        {
            x = (int)asNumber(getProperty(@argv[0], "x"), 0),
            y = (int)asNumber(getProperty(@argv[0], "y"), 0),
            width = (int)asNumber(getProperty(@argv[0], "width"), 0),
            height = (int)asNumber(getProperty(@argv[0], "height"), 0)
        };
        var @options = new nativewebviewlibrary.WebViewOptions();
        @options.linkTargetAction = asString(getProperty(@argv[1], "linkTargetAction"), @options.linkTargetAction);
        @options.cachePolicy = asInt(getProperty(@argv[1], "cachePolicy"), @options.cachePolicy);
        var @id = nativewebviewns.NativeWebViewInterface.controller.createWebView(@viewport, @options);
        void* @result = null;
        FRENewObjectFromInt32(@id, &@result);
        return @result;
    }

    internal static void* newBoolObject(bool @value)
    {
        void* @result = null;
        FRENewObjectFromBool(@value ? 1u : 0u, &@result);
        return @result;
    }

    internal static void* newStringObject(string @value)
    {
        void* @result = null;
        var @bytes = Encoding.UTF8.GetBytes(@value);
        fixed (byte* @utf8 = @bytes)
        {
            FRENewObjectFromUTF8((uint)@bytes.Length, @utf8, &@result);
        }
        return @result;
    }

    internal static int asId(void* @object)
    {
        return asInt(@object, 0);
    }

    /// <summary>
    /// Null when the object lacks the property, or is itself null.
    /// </summary>
    internal static void* getProperty(void* @object, string @name)
    {
        void* @value = null;
        fixed (byte* @utf8 = Encoding.UTF8.GetBytes(@name + "\0"))
        {
            if (FREGetObjectProperty(@object, @utf8, &@value, null) != FREResult.FRE_OK)
            {
                return null;
            }
        }
        return @value;
    }

    // Each as* function returns the given value when the object is not of its type.
    internal static string asString(void* @object, string @value)
    {
        uint @length;
        byte* @utf8;
        if (FREGetObjectAsUTF8(@object, &@length, &@utf8) == FREResult.FRE_OK)
        {
            return Encoding.UTF8.GetString(@utf8, (int)@length);
        }
        return @value;
    }

    internal static bool asBool(void* @object, bool @value)
    {
        uint @result;
        if (FREGetObjectAsBool(@object, &@result) == FREResult.FRE_OK)
        {
            return @result != 0;
        }
        return @value;
    }

    internal static int asInt(void* @object, int @value)
    {
        int @result;
        if (FREGetObjectAsInt32(@object, &@result) == FREResult.FRE_OK)
        {
            return @result;
        }
        return @value;
    }

    internal static double asNumber(void* @object, double @value)
    {
        double @result;
        if (FREGetObjectAsDouble(@object, &@result) == FREResult.FRE_OK)
        {
            return @result;
        }
        return @value;
    }

    /// <summary>
    /// An array's elements as strings; an element that is no string becomes "".
    /// </summary>
    internal static ArrayList asStrings(void* @array, ArrayList @value)
    {
        uint @length;
        if (FREGetArrayLength(@array, &@length) != FREResult.FRE_OK)
        {
            return @value;
        }
        var @result = new ArrayList();
        for (uint @i = 0; @i < @length; @i++)
        {
            void* @element = null;
            FREGetArrayElementAt(@array, @i, &@element);
            @result.Add(asString(@element, ""));
        }
        return @result;
    }
}

namespace nativewebviewns
{
    /// <summary>
    /// The extension context and controller that all of AIR's calls share.
    /// </summary>
    internal class NativeWebViewInterface
    {
        internal static nativewebviewlibrary.ExtensionContext extContext;
        internal static nativewebviewlibrary.NativeWebViewController controller;
    }
}

// AIR's C API types (FlashRuntimeExtensions.h), with AIR's values and layouts.
internal enum FREResult
{
    FRE_OK = 0,
    FRE_NO_SUCH_NAME = 1,
    FRE_INVALID_OBJECT = 2,
    FRE_TYPE_MISMATCH = 3,
    FRE_ACTIONSCRIPT_ERROR = 4,
    FRE_INVALID_ARGUMENT = 5,
    FRE_READ_ONLY = 6,
    FRE_WRONG_THREAD = 7,
    FRE_ILLEGAL_STATE = 8,
    FRE_INSUFFICIENT_MEMORY = 9
}

internal unsafe struct FREByteArray
{
    internal uint length;
    internal byte* bytes;
}

internal unsafe struct FREBitmapData2
{
    internal uint width;
    internal uint height;
    internal uint hasAlpha;
    internal uint isPremultiplied;
    internal uint lineStride32;
    internal uint isInvertedY;
    internal uint* bits32;
}

// The function is an FREFunction; Mono can't lay out a field of function pointer type.
internal unsafe struct FRENamedFunction
{
    internal byte* name;
    internal void* functionData;
    internal void* function;
}

internal struct HINSTANCE__
{
    internal int unused;
}
