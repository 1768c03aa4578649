// Stand-in for the MSVC C++ runtime members and types that Module1 refers to. The runtime can't be
// had here, and no job of the extension runs through it: the CLR never runs a C++ module's
// start-up for a C# assembly. Each member has the plainest body that keeps what its callers and
// their comments expect; the types are empty but for the slots that Module1's code reads.
using System;
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    internal static bool moduleInitialized;
    internal static bool initializedPerProcess;
    internal static int domainCount;
    internal static bool startedNativeRuntime;
    internal static bool initializedNative;
    internal static delegate*<void>* __onexitbegin_m;
    internal static ulong __exit_list_size;
    internal static delegate*<void>* __onexitend_m;
    // No DllMain call is under way, as when the CRT's DllMain is not running.
    internal static uint __scrt_native_dllmain_reason = uint.MaxValue;
    internal static __scrt_native_startup_state __scrt_current_native_startup_state;

    /// <summary>
    /// A requested size past the largest allocation: C++ throws bad_array_new_length.
    /// </summary>
    internal static void throwBadArrayNewLength()
    {
        throw new OverflowException("bad array new length");
    }

    /// <summary>
    /// The large-block allocation, for 4096 bytes and up.
    /// </summary>
    internal static void* allocateLargeBlock(ulong @_Bytes)
    {
        return Marshal.AllocHGlobal(new IntPtr((long)@_Bytes)).ToPointer();
    }

    internal static void release(std.@string* @t)
    {
    }

    internal static void release(ulong @t)
    {
    }

    internal static void copyString(std.@string* @t, std.@string* @_Right)
    {
    }

    internal static char* bufferPointer(std.wstring_val* @t)
    {
        return (char*)@t;
    }

    internal static sbyte* bufferPointer(std.string_val* @t)
    {
        return (sbyte*)@t;
    }

    internal static void constructFill(std.wstring* @t, char @_Ch)
    {
    }

    internal static void tidy(std.uint_vector* @t)
    {
    }

    internal static int countConvertible(std.codecvt_utf8* @t, _Mbstatet* @_State, sbyte* @_First1, sbyte* @_Last1, ulong @_Count)
    {
        return (int)Math.Min((ulong)(@_Last1 - @_First1), @_Count);
    }

    internal static void appendElement(std.uint_vector* @t, uint* @_Val)
    {
    }

    internal static void initializeDefaultDomainCore()
    {
    }

    internal static void runInitializationStages(CrtImplementationDetails.LanguageSupport* @t)
    {
    }

    internal static void cleanupLastDomain()
    {
    }

    /// <summary>
    /// The lock object lives in a GCHandle whose pointer is kept in lockHandle, where
    /// getLockHandle reads it.
    /// </summary>
    internal static void allocLockHandle(object? @value)
    {
        lockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(@value)).ToPointer();
    }

    internal static object? getLockObject()
    {
        return lockHandle == null ? null : GCHandle.FromIntPtr(new IntPtr(lockHandle)).Target;
    }

    internal static void freeLockHandle()
    {
        GCHandle.FromIntPtr(new IntPtr(lockHandle)).Free();
        lockHandle = null;
    }

    /// <summary>
    /// This module has no managed or native C++ initializers to run.
    /// </summary>
    internal static bool hasPerProcessInitializers()
    {
        return false;
    }

    internal static bool hasNativeInitializers()
    {
        return false;
    }

    internal static void _exit_callback()
    {
    }

    internal static void _app_exit_callback()
    {
    }

    /// <summary>
    /// Destroys count elements of size bytes each, last first, as C++ destroys an array.
    /// </summary>
    internal static void @__ehvec_dtor(void* @ptr, ulong @size, ulong @count, delegate*<void*, void> @destructor)
    {
        while (@count > 0)
        {
            @count--;
            @destructor((byte*)@ptr + @count * @size);
        }
    }
}

public enum __scrt_native_startup_state
{
    uninitialized,
    initializing,
    initialized
}

public struct _EXCEPTION_POINTERS
{
}

internal unsafe struct gcroot
{
    internal void* @handle;
}

internal struct _Mbstatet
{
}

internal struct _Cvtvec
{
}

internal struct __std_exception_data
{
}

internal struct _s__ThrowInfo
{
}

namespace std
{
    internal struct _Container_base0 { }
    internal struct _Fake_allocator { }
    internal struct _Fake_proxy_ptr_impl { }
    internal struct _Iterator_base12 { }
    internal struct _Locinfo { }
    internal struct exception_ptr { }
    internal struct @string { }
    internal struct wstring { }
    internal struct codecvt { }
    internal struct codecvt_utf8 { }
    internal struct uint_vector { }
    internal struct exception { }
    internal struct char_allocator { }
    internal struct wstring_pair { }
    internal struct string_pair { }
    internal struct wstring_val { internal struct _Bxty { } }
    internal struct string_val { internal struct _Bxty { } }
    internal struct wchar_allocator { }
    internal struct uint_allocator { }
    internal struct uint_vector_pair { }
    internal struct holder { }
    internal struct guard { }

    internal struct locale
    {
        internal struct _Locimp { }
        internal struct facet { }
        internal struct id { }
    }
}

namespace CrtImplementationDetails
{
    internal enum Progress
    {
        NotStarted,
        Started,
        Finished
    }

    internal struct LanguageSupport
    {
        internal gcroot @message;
    }

    internal class ThisModule
    {
    }

    internal struct __clr_placement_new_t { }

    internal class ModuleLoadException : Exception
    {
        internal ModuleLoadException(string message) : base(message)
        {
        }

        internal ModuleLoadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        internal Exception NestedException { get; }

        internal ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
        {
            NestedException = nestedException;
        }
    }

    /// <summary>
    /// Runs the handlers it is given when the application domain unloads.
    /// </summary>
    internal class ModuleUninitializer
    {
        internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        internal void AddHandler(EventHandler handler)
        {
            AppDomain.CurrentDomain.DomainUnload += handler;
        }
    }
}

namespace CppImplementationDetails
{
    internal struct __clr_placement_new_t { }
}
