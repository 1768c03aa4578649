/*
 * Holds the static glue of a module that mixes native and managed code: unmanaged entry points
 * into the C runtime, the C++ library and the FRE extension API; small helpers that mirror C++
 * string, vector and allocator operations; and the module's load and unload bookkeeping. Extension
 * calls enter through the nativewebview_ functions, which turn argv[0] into an id, look the web
 * view up on the controller shared through NativeWebViewInterface, and wrap any result as an FRE
 * object. InitController must run before those functions, because they dereference the controller
 * it creates. Once RegisterAssemblyResolver has run, OnAssemblyResolve locates the managed library
 * DLLs under extension folders. initializeModule counts a domain in and runs the load stages.
 * onDomainUnload and cleanupOnFailure count it out and run the exit callbacks, and a
 * reference-counted monitor lock is shared by the exit-list setup.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

internal unsafe partial class Module1
{
    /// <summary>
    /// Becomes nonzero once unload work has begun. onDomainUnload sets it with
    /// Interlocked.Exchange, so only the first of several unload notifications runs the exit
    /// callbacks. FixedAddressValueType keeps each of these statics at one address, so native code
    /// can hold a pointer to it.
    /// </summary>
    [FixedAddressValueType]
    internal static int uninitializeStarted;

    /// <summary>
    /// Progress of native initialization. resetNativeProgress returns it to NotStarted.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress nativeProgress;

    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress vtableProgress;

    /// <summary>
    /// Gate checked by onDomainUnload. While it is 0, an unload event does nothing, so a domain
    /// that never finished initializing is not cleaned up.
    /// </summary>
    [FixedAddressValueType]
    internal static int domainInitialized;

    /// <summary>
    /// Cleared by resetDomainEntered. Nothing in this class sets it to true.
    /// </summary>
    [FixedAddressValueType]
    internal static bool domainEntered;

    /// <summary>
    /// Progress markers for the per-process and per-domain stages. Each has a matching reset method
    /// that returns it to NotStarted.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress processProgress;

    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress domainProgress;

    /// <summary>
    /// End of the per-domain exit list. _initatexit_app_domain sets it equal to the begin pointer,
    /// and equal pointers mean the list is empty.
    /// </summary>
    [FixedAddressValueType]
    internal static delegate*<void>* @__onexitend_app_domain;

    /// <summary>
    /// Pointer form of the GCHandle that owns the lock object. getLockHandle turns it back into a
    /// GCHandle, and a null value means no lock has been created.
    /// </summary>
    [FixedAddressValueType]
    internal static void* lockHandle;

    /// <summary>
    /// Number of holders of the lock object. addLockRef raises it, and releaseLockRef frees the
    /// handle when the count falls back to zero.
    /// </summary>
    [FixedAddressValueType]
    internal static int lockRefCount;

    /// <summary>
    /// Capacity, in entries, of the per-domain exit list. It is set to 32 at the same time as the
    /// 256-byte block is allocated.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong @__exit_list_size_app_domain;

    /// <summary>
    /// Start of the per-domain exit list. The value is stored after EncodePointer, so readers must
    /// pass it through DecodePointer before they dereference it.
    /// </summary>
    [FixedAddressValueType]
    internal static delegate*<void>* @__onexitbegin_app_domain;

    /// <summary>
    /// Windows pointer decoding. It reverses EncodePointer, which is the only way to read the
    /// exit-list pointers stored below.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    public static extern void* @DecodePointer(void* _Ptr);

    /// <summary>
    /// Windows pointer encoding. It is applied to each exit-list base address before that address
    /// is stored in a static field.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    public static extern void* @EncodePointer(void* _Ptr);

    /// <summary>
    /// The "*" imports below bind to native functions linked into this module, using the Cdecl
    /// convention. SetLastError lets the caller read the Win32 error after a call.
    /// </summary>
    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern _Cvtvec* localeGetCvtvec(std._Locinfo* @p0, _Cvtvec* @p1);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern ushort* localeInfoFirstTable(std._Locinfo* @p0);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern ushort* localeInfoSecondTable(std._Locinfo* @p0);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern ulong localeIdIndex(std.locale.id* @p0);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void localeAddFacet(std.locale._Locimp* @p0, std.locale.facet* @p1, ulong @p2);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int codecvtOut(std.codecvt* @p0, _Mbstatet* @p1, char* @p2, char* @p3, char** @p4, sbyte* @p5, sbyte* @p6, sbyte** @p7);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern std.codecvt* codecvtConstruct(std.codecvt* @p0, ulong @p1);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void codecvtDestruct(std.codecvt* @p0);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern std.exception* exceptionConstruct(std.exception* @p0, sbyte* @p1);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void @_invalid_parameter_noinfo_noreturn();

    /// <summary>
    /// The FRE imports exchange runtime objects as opaque void pointers and return an FREResult
    /// status instead of throwing.
    /// </summary>
    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern FREResult @FREGetObjectAsUTF8(void* @p0, uint* @p1, byte** @p2);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern FREResult @FRENewObjectFromBool(uint @p0, void** @p1);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int @__CxxQueryExceptionSize();

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void @_CxxThrowException(void* @p0, _s__ThrowInfo* @p1);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern FREResult @FRESetObjectProperty(void* @p0, byte* @p1, void* @p2, void** @p3);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int @__CxxDetectRethrow(void* @p0);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void @__CxxUnregisterExceptionObject(void* @p0, int @p1);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern FREResult @FREGetObjectProperty(void* @p0, byte* @p1, void** @p2, void** @p3);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern FREResult @FREGetObjectAsDouble(void* @p0, double* @p1);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int @__CxxExceptionFilter(void* @p0, void* @p1, int @p2, void* @p3);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern FREResult @FRENewObjectFromDouble(double @p0, void** @p1);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern FREResult @FRENewObject(byte* @p0, uint @p1, void** @p2, void** @p3, void** @p4);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void @__ExceptionPtrDestroy(void* @p0);

    /// <summary>
    /// The allocation operators new and delete carry no DllImport. The Unmanaged flag makes them
    /// direct native calls, and PreserveSig keeps their signatures exactly as declared.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void @delete(void* @p0, ulong @p1);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern FREResult @FREInvalidateBitmapDataRect(void* @p0, uint @p1, uint @p2, uint @p3, uint @p4);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern FREResult @FRENewObjectFromUint32(uint @p0, void** @p1);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void @__std_exception_copy(__std_exception_data* @p0, __std_exception_data* @p1);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern FREResult @FREAcquireByteArray(void* @p0, FREByteArray* @p1);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern FREResult @FREAcquireBitmapData2(void* @p0, FREBitmapData2* @p1);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void nativeRaiseMessage(sbyte* @p0);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void nativeRaise();

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern std.locale._Locimp* localeInit([MarshalAs(UnmanagedType.U1)] bool @p0);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern std.locale._Locimp* localeCopy(std.locale._Locimp* @p0);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern FREResult @FRENewObjectFromInt32(int @p0, void** @p1);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void @__ExceptionPtrCopy(void* @p0, void* @p1);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern FREResult @FREReleaseBitmapData(void* @p0);

    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* @new(ulong @p0);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern FREResult @FREGetObjectAsInt32(void* @p0, int* @p1);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int @__CxxRegisterExceptionObject(void* @p0, void* @p1);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* @memmove(void* @p0, void* @p1, ulong @p2);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern FREResult @FREGetArrayLength(void* @p0, uint* @p1);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* @calloc(ulong @p0, ulong @p1);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern FREResult @FRENewObjectFromUTF8(uint @p0, byte* @p1, void** @p2);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int @_Mbrtowc(char* @p0, sbyte* @p1, ulong @p2, _Mbstatet* @p3, _Cvtvec* @p4);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern FREResult @FREReleaseByteArray(void* @p0);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern FREResult @FREGetObjectAsBool(void* @p0, uint* @p1);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern FREResult @FREGetArrayElementAt(void* @p0, uint @p1, void** @p2);

    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void deleteAligned(void* @p0, ulong @p1);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void @__std_exception_destroy(__std_exception_data* @p0);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int @__FrameUnwindFilter(_EXCEPTION_POINTERS* @p0);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void** @__current_exception_context();

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void @terminate();

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void** @__current_exception();

    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* @_getFiberPtrId();

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void @_cexit();

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void @Sleep(uint @p0);

    [DllImport("*", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void @abort();

    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void @__security_init_cookie();

    /// <summary>
    /// Placement form of new. It allocates nothing and returns _Where unchanged, so the size
    /// argument is ignored and the caller owns the storage.
    /// </summary>
    internal static void* @new(ulong @__unnamed000, void* @_Where, CrtImplementationDetails.__clr_placement_new_t @__unnamed002)
    {
        return @_Where;
    }

    internal static void* @new(ulong @_Size, void* @_Where)
    {
        return @_Where;
    }

    internal static long longMaxValue()
    {
        return long.MaxValue;
    }

    /// <summary>
    /// Hands the exception_ptr straight to the native destroy routine, which releases whatever
    /// exception it refers to.
    /// </summary>
    internal static void destroyExceptionPtr(std.exception_ptr* @t)
    {
        __ExceptionPtrDestroy(@t);
    }

    /// <summary>
    /// Allocates through the global operator new with no size check or alignment handling; compare
    /// allocateRaw, which adds both.
    /// </summary>
    internal static void* allocateBytes(ulong @_Bytes)
    {
        return @new(@_Bytes);
    }

    /// <summary>
    /// The container and proxy hooks from here to releaseFakeProxy have empty bodies or return
    /// their first argument, so calling them has no effect on any state.
    /// </summary>
    internal static void orphanAll(std._Container_base0* @t)
    {
    }

    internal static void swapContainer(std._Container_base0* @t, std._Container_base0* @A_0)
    {
    }

    internal static void allocProxy(std._Container_base0* @t, std._Fake_allocator* @A_0)
    {
    }

    /// <summary>
    /// Copies the first 8 bytes of _Right into t, which is the iterator's leading pointer-sized
    /// word. It returns t so that calls can be chained.
    /// </summary>
    internal static std._Iterator_base12* assignIterator(std._Iterator_base12* @t, std._Iterator_base12* @_Right)
    {
        *(long*)@t = *(long*)@_Right;
        return @t;
    }

    internal static std._Fake_proxy_ptr_impl* initFakeProxy(std._Fake_proxy_ptr_impl* @t, std._Fake_allocator* @A_0, std._Container_base0* @A_1)
    {
        return @t;
    }

    internal static void releaseFakeProxy(std._Fake_proxy_ptr_impl* @t)
    {
    }

    /// <summary>
    /// Calls FRESetObjectProperty only when both the target object and the value are non-null. The
    /// exception out-parameter is passed as null, so any thrown object is discarded and only the
    /// result code comes back.
    /// </summary>
    internal static FREResult setProperty(sbyte* @property, void* @object, void* @value)
    {
        if (@object != null && @value != null)
        {
            return FRESetObjectProperty(@object, (byte*)@property, @value, null);
        }
        // A missing object or value is reported with this code, and no FRE call is made.
        return FREResult.FRE_INVALID_ARGUMENT;
    }

    /// <summary>
    /// The codecvt hooks below return fixed answers (0, 6 and false) rather than deriving them from
    /// t, so every UTF-8 converter instance reports the same values.
    /// </summary>
    internal static int codecvtEncoding(std.codecvt_utf8* @t)
    {
        return 0;
    }

    internal static int codecvtMaxLength(std.codecvt_utf8* @t)
    {
        return 6;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool codecvtAlwaysNoconv(std.codecvt_utf8* @t)
    {
        // Returning false tells callers that text must always go through the conversion functions
        // and cannot be copied byte for byte.
        return false;
    }

    internal static int codecvtLength(std.codecvt_utf8* @t, _Mbstatet* @_State, sbyte* @_First1, sbyte* @_Last1, ulong @_Count)
    {
        // Delegates the count of convertible input to countConvertible, passing the state and the
        // bounds [_First1, _Last1) and the _Count limit through unchanged.
        return countConvertible(@t, @_State, @_First1, @_Last1, @_Count);
    }

    /// <summary>
    /// Writes nothing: _Mid2 is set equal to _First2, which marks zero bytes of output. The fixed
    /// return code 3 is passed back unchanged.
    /// </summary>
    internal static int codecvtUnshift(std.codecvt_utf8* @t, _Mbstatet* @__unnamed000, sbyte* @_First2, sbyte* @__unnamed002, sbyte** @_Mid2)
    {
        *@_Mid2 = @_First2;
        return 3;
    }

    internal static uint* elementAt(std.uint_vector* @t, ulong @_Pos)
    {
        // Treats the vector's first word as a pointer to element 0 and adds _Pos. The position is
        // not compared with the size, so the caller must keep it in range.
        return *(uint**)@t + @_Pos;
    }

    internal static void emplaceElement(std.uint_vector* @t, uint* @_Val)
    {
        appendElement(@t, @_Val);
    }

    internal static void tidyVector(std.uint_vector* @t)
    {
        tidy(@t);
    }

    /// <summary>
    /// Reads the character buffer by viewing the wstring as its value part. That works because the
    /// value part sits at the start of the string.
    /// </summary>
    internal static char* wideBuffer(std.wstring* @t)
    {
        return bufferPointer((std.wstring_val*)@t);
    }

    internal static std.wstring* constructWideFill(std.wstring* @t, [MarshalAs(UnmanagedType.U2)] char @_Ch)
    {
        // Fills the string with _Ch through constructFill and returns the same pointer, so the
        // call can be used as a constructor result.
        constructFill(@t, @_Ch);
        return @t;
    }

    internal static sbyte* narrowBuffer(std.@string* @t)
    {
        return bufferPointer((std.string_val*)@t);
    }

    /// <summary>
    /// Copy assignment for narrow strings. The identity check must stay ahead of release: when both
    /// sides are the same object, releasing first would free the very text that copyString is about
    /// to read.
    /// </summary>
    internal static std.@string* assignNarrow(std.@string* @t, std.@string* @_Right)
    {
        if (@t == @_Right)
        {
            return @t;
        }
        release(@t);
        copyString(@t, @_Right);
        return @t;
    }

    internal static std.char_allocator* constructAllocator(std.char_allocator* @t)
    {
        return @t;
    }

    /// <summary>
    /// The destroy overloads, destroyBuffer, swapStorage, releaseBuffer and tidyValue are all
    /// empty, so their calls leave memory untouched.
    /// </summary>
    internal static void destroy(std.wstring_pair* @t)
    {
    }

    internal static void destroy(std.string_pair* @t)
    {
    }

    internal static void destroy(std.wstring_val* @t)
    {
    }

    internal static void destroy(std.string_val* @t)
    {
    }

    /// <summary>
    /// The allocator accessors reinterpret the container's own address as its allocator. That
    /// relies on the allocator being empty and stored at offset zero.
    /// </summary>
    internal static std.wchar_allocator* asWideAllocator(std.wstring* @t)
    {
        return (std.wchar_allocator*)@t;
    }

    internal static void destroyBuffer(std.wstring_val._Bxty* @t)
    {
    }

    internal static std.char_allocator* asNarrowAllocator(std.@string* @t)
    {
        return (std.char_allocator*)@t;
    }

    internal static std.char_allocator* asNarrowAllocatorUnchecked(std.@string* @t)
    {
        return (std.char_allocator*)@t;
    }

    internal static void destroyBuffer(std.string_val._Bxty* @t)
    {
    }

    internal static std.char_allocator* rebindAllocator(std.char_allocator* @t, std.char_allocator* @_Al)
    {
        return @t;
    }

    [SpecialName]
    internal static std.char_allocator* constructAllocator(std.char_allocator* @t, std.char_allocator* @A_0)
    {
        return @t;
    }

    internal static std.uint_allocator* vectorAllocator(std.uint_vector* @t)
    {
        return (std.uint_allocator*)@t;
    }

    /// <summary>
    /// Returns the pointer to the larger value. On a tie _Left wins, for example 5 against 5
    /// returns _Left.
    /// </summary>
    internal static ulong* maxOf(ulong* @_Left, ulong* @_Right)
    {
        if (*@_Left >= *@_Right)
        {
            return @_Left;
        }
        return @_Right;
    }

    internal static std.wchar_allocator* asWideAllocator(std.wstring_pair* @t)
    {
        return (std.wchar_allocator*)@t;
    }

    internal static std.wchar_allocator* asWideAllocatorUnchecked(std.wstring* @t)
    {
        return (std.wchar_allocator*)@t;
    }

    internal static void swapStorage(std.wstring* @t, std.wstring* @_Right)
    {
    }

    internal static void releaseBuffer(std.wstring_val._Bxty* @t)
    {
    }

    internal static void tidyValue(std.wstring_val* @t)
    {
    }

    internal static std.wchar_allocator* rebindAllocator(std.wchar_allocator* @t, std.wchar_allocator* @_Al)
    {
        return @t;
    }

    internal static std.char_allocator* asNarrowAllocator(std.string_pair* @t)
    {
        return (std.char_allocator*)@t;
    }

    internal static std.char_allocator* asNarrowAllocatorUnchecked(std.string_pair* @t)
    {
        return (std.char_allocator*)@t;
    }

    internal static void swapStorage(std.@string* @t, std.@string* @_Right)
    {
    }

    internal static void releaseBuffer(std.string_val._Bxty* @t)
    {
    }

    internal static void tidyValue(std.string_val* @t)
    {
    }

    /// <summary>
    /// copyByte and copyChar copy a single element through the pointers. Neither checks for null.
    /// </summary>
    internal static void copyByte(sbyte* @_Left, sbyte* @_Right)
    {
        *@_Left = *@_Right;
    }

    /// <summary>
    /// Uses memmove, so the ranges may overlap. Its result is ignored, and the method returns
    /// _First1 itself.
    /// </summary>
    internal static sbyte* copyBytes(sbyte* @_First1, sbyte* @_First2, ulong @_Count)
    {
        memmove(@_First1, @_First2, @_Count);
        return @_First1;
    }

    internal static void copyChar(char* @_Left, char* @_Right)
    {
        *@_Left = *@_Right;
    }

    [SpecialName]
    internal static std.wchar_allocator* constructAllocator(std.wchar_allocator* @t, std.wchar_allocator* @A_0)
    {
        return @t;
    }

    internal static std.uint_allocator* asUintAllocator(std.uint_vector_pair* @t)
    {
        return (std.uint_allocator*)@t;
    }

    internal static std.wchar_allocator* asWideAllocatorUnchecked(std.wstring_pair* @t)
    {
        return (std.wchar_allocator*)@t;
    }

    internal static void verifyRange(sbyte** @_First, sbyte** @_Last)
    {
    }

    /// <summary>
    /// Returns the pointer to the smaller value. On a tie _Left wins, because the test is _Right
    /// &gt;= _Left; for example 3 against 3 returns _Left.
    /// </summary>
    internal static long* minOf(long* @_Left, long* @_Right)
    {
        if (*@_Right >= *@_Left)
        {
            return @_Left;
        }
        return @_Right;
    }

    internal static byte* unwrap(byte** @_It)
    {
        return *@_It;
    }

    internal static ulong* minOf(ulong* @_Left, ulong* @_Right)
    {
        if (*@_Right >= *@_Left)
        {
            return @_Left;
        }
        return @_Right;
    }

    internal static std.wchar_allocator* passAllocator(std.wchar_allocator* @_Arg)
    {
        return @_Arg;
    }

    internal static ulong lengthOf(ulong @_Len)
    {
        return @_Len;
    }

    internal static std.@string* passString(std.@string* @_Val)
    {
        return @_Val;
    }

    internal static void swapAllocators(std.char_allocator* @_Left, std.char_allocator* @_Right)
    {
    }

    internal static std.char_allocator* passAllocator(std.char_allocator* @_Arg)
    {
        return @_Arg;
    }

    internal static void destroyRange(uint* @_First, uint* @_Last, std.uint_allocator* @_Al)
    {
    }

    internal static std.wstring_val* passValue(std.wstring_val* @_Val)
    {
        return @_Val;
    }

    /// <summary>
    /// Copies the pointer as a raw 64-bit word from t into _Obj, without going through the typed
    /// pointer.
    /// </summary>
    internal static void assignPointer(char** @_Obj, char** @t)
    {
        *(long*)@_Obj = *(long*)@t;
    }

    internal static char* passPointer(char* @_Ptr)
    {
        return @_Ptr;
    }

    internal static std.string_val* passValue(std.string_val* @_Val)
    {
        return @_Val;
    }

    internal static void assignPointer(sbyte** @_Obj, sbyte** @t)
    {
        *(long*)@_Obj = *(long*)@t;
    }

    internal static sbyte* passPointer(sbyte* @_Ptr)
    {
        return @_Ptr;
    }

    internal static void orphanPointer(char** @_Obj)
    {
    }

    internal static void orphanPointer(sbyte** @_Obj)
    {
    }

    internal static std.uint_allocator* passAllocator(std.uint_allocator* @t)
    {
        return @t;
    }

    /// <summary>
    /// Largest length the wide string reports. Unlike the narrow string's maxSize below, it is one
    /// less than long.MaxValue.
    /// </summary>
    internal static ulong maxSize(std.wstring* @t)
    {
        return 9223372036854775806ul;
    }

    internal static std.wchar_allocator* constructAllocator(std.wchar_allocator* @t)
    {
        return @t;
    }

    internal static ulong maxSize(std.@string* @t)
    {
        return long.MaxValue;
    }

    internal static ulong maxSize(std.wchar_allocator* @A_0)
    {
        return long.MaxValue;
    }

    /// <summary>
    /// The narrow allocator reports ulong.MaxValue, while the narrow string reports long.MaxValue,
    /// so the string limit is the tighter of the two.
    /// </summary>
    internal static ulong maxSize(std.char_allocator* @A_0)
    {
        return ulong.MaxValue;
    }

    internal static void verifyRange(byte** @_First, byte** @_Last)
    {
    }

    internal static byte** passPointer(byte** @_Arg)
    {
        return @_Arg;
    }

    internal static uint* forwardPointer(uint* @_Arg)
    {
        return @_Arg;
    }

    internal static sbyte* unwrap(sbyte** @_Val)
    {
        return *@_Val;
    }

    internal static std.wchar_allocator* forwardAllocator(std.wchar_allocator* @_Arg)
    {
        return @_Arg;
    }

    /// <summary>
    /// Reserves room for a terminator: the capacity is raised by one for the allocation and then
    /// restored. For example, a capacity of 15 allocates 16 wide characters, and the caller still
    /// sees 15.
    /// </summary>
    internal static char* allocateWithTerminator(std.wchar_allocator* @_Al, ulong* @_Capacity)
    {
        (*@_Capacity)++;
        char* result = allocate(@_Al, *@_Capacity);
        (*@_Capacity)--;
        return result;
    }

    internal static void storePointer(char** @_Obj, char** @t)
    {
        *(long*)@_Obj = *(long*)@t;
    }

    internal static std.char_allocator* forwardAllocator(std.char_allocator* @_Arg)
    {
        return @_Arg;
    }

    /// <summary>
    /// Narrow version of the same rule: a capacity of 31 allocates 32 bytes, and *_Capacity is 31
    /// again on return.
    /// </summary>
    internal static sbyte* allocateWithTerminator(std.char_allocator* @_Al, ulong* @_Capacity)
    {
        (*@_Capacity)++;
        sbyte* result = allocate(@_Al, *@_Capacity);
        (*@_Capacity)--;
        return result;
    }

    internal static void storePointer(sbyte** @_Obj, sbyte** @t)
    {
        *(long*)@_Obj = *(long*)@t;
    }

    internal static char** passPointer(char** @_Val)
    {
        return @_Val;
    }

    internal static char** forwardPointer(char** @_Arg)
    {
        return @_Arg;
    }

    internal static sbyte** passPointer(sbyte** @_Val)
    {
        return @_Val;
    }

    internal static sbyte** forwardPointer(sbyte** @_Arg)
    {
        return @_Arg;
    }

    /// <summary>
    /// Reads the holder's first 8 bytes and calls release only when that value is nonzero, so an
    /// empty holder is skipped.
    /// </summary>
    internal static void releaseIfSet(std.holder* @t)
    {
        ulong @held = *(ulong*)@t;
        if (@held != 0)
        {
            release(@held);
        }
    }

    internal static void orphanRange(std.uint_vector* @t, uint* @A_0, uint* @A_1)
    {
    }

    /// <summary>
    /// Element limit for uint vectors. A count above it would overflow the 64-bit byte total once
    /// multiplied by 4.
    /// </summary>
    internal static ulong maxSize(std.uint_vector* @t)
    {
        return 4611686018427387903ul;
    }

    internal static std.uint_allocator* vectorAllocatorUnchecked(std.uint_vector* @t)
    {
        return (std.uint_allocator*)@t;
    }

    internal static ulong maxSize(std.uint_allocator* @A_0)
    {
        return 4611686018427387903ul;
    }

    internal static std.uint_allocator* asUintAllocatorUnchecked(std.uint_vector_pair* @t)
    {
        return (std.uint_allocator*)@t;
    }

    internal static std.char_allocator* moveAllocator(std.char_allocator* @_Arg)
    {
        return @_Arg;
    }

    internal static void assignValue(uint* @_Obj, uint* @t)
    {
        *@_Obj = *@t;
    }

    /// <summary>
    /// These overloads read the count through a pointer and forward it to the by-value allocate
    /// that has the matching allocator type.
    /// </summary>
    internal static uint* allocate(std.uint_allocator* @_Al, ulong* @_Count)
    {
        return allocate(@_Al, *@_Count);
    }

    internal static uint* passPointer(uint* @_Ptr)
    {
        return @_Ptr;
    }

    /// <summary>
    /// Copy-constructs one uint at _Ptr from *t. The allocator argument is ignored.
    /// </summary>
    internal static void constructValue(std.uint_allocator* @__unnamed000, uint* @_Ptr, uint* @t)
    {
        *@_Ptr = *@t;
    }

    internal static uint* unwrap(uint** @_It)
    {
        return *@_It;
    }

    internal static char* allocate(std.wchar_allocator* @_Al, ulong* @_Count)
    {
        return allocate(@_Al, *@_Count);
    }

    internal static char** movePointer(char** @_Arg)
    {
        return @_Arg;
    }

    internal static sbyte* allocate(std.char_allocator* @_Al, ulong* @_Count)
    {
        return allocate(@_Al, *@_Count);
    }

    internal static sbyte** movePointer(sbyte** @_Arg)
    {
        return @_Arg;
    }

    internal static void destroyGuard(std.guard* @t)
    {
    }

    /// <summary>
    /// Allocates storage for _Count uints. The count check must come before the multiply, because a
    /// larger count would wrap the 64-bit byte total to a small number.
    /// </summary>
    internal static uint* allocate(std.uint_allocator* @t, ulong @_Count)
    {
        if (@_Count > 4611686018427387903ul)
        {
            throwBadArrayNewLength();
        }
        // Four bytes per element. For example, 1024 elements need 4096 bytes and take the
        // large-block path, while 1023 elements need 4092 bytes and use plain new.
        ulong @bytes = @_Count * 4ul;
        void* @block;
        // A request for zero bytes returns null, and no allocator is called.
        if (@bytes == 0)
        {
            @block = null;
        }
        else if (@bytes >= 4096)
        {
            @block = allocateLargeBlock(@bytes);
        }
        else
        {
            @block = @new(@bytes);
        }
        return (uint*)@block;
    }

    /// <summary>
    /// Wide-character version of the same allocation. Counts above long.MaxValue are rejected
    /// because doubling them would exceed the 64-bit range.
    /// </summary>
    internal static char* allocate(std.wchar_allocator* @t, ulong @_Count)
    {
        if (@_Count > long.MaxValue)
        {
            throwBadArrayNewLength();
        }
        // Two bytes per character. For example, 2048 characters need 4096 bytes and go to
        // allocateLargeBlock, while 2047 characters need 4094 bytes and use new.
        ulong @bytes = @_Count * 2ul;
        void* @block;
        if (@bytes == 0)
        {
            @block = null;
        }
        else if (@bytes >= 4096)
        {
            @block = allocateLargeBlock(@bytes);
        }
        else
        {
            @block = @new(@bytes);
        }
        return (char*)@block;
    }

    /// <summary>
    /// Narrow characters are one byte each, so _Count is already the byte total, and this overload
    /// does no overflow check before choosing a path.
    /// </summary>
    internal static sbyte* allocate(std.char_allocator* @t, ulong @_Count)
    {
        void* @block;
        if (@_Count == 0)
        {
            @block = null;
        }
        else if (@_Count >= 4096)
        {
            @block = allocateLargeBlock(@_Count);
        }
        else
        {
            @block = @new(@_Count);
        }
        return (sbyte*)@block;
    }

    internal static uint* addressOf(uint* @_Val)
    {
        return @_Val;
    }

    internal static uint* movePointer(uint* @_Arg)
    {
        return @_Arg;
    }

    internal static uint* unwrapPointer(uint** @_Val)
    {
        return *@_Val;
    }

    /// <summary>
    /// Byte total for _Count uints, using the same guard as allocate. For example, 3 gives 12, and
    /// any count above the limit throws instead of wrapping.
    /// </summary>
    internal static ulong uintByteCount(ulong @_Count)
    {
        if (@_Count > 4611686018427387903ul)
        {
            throwBadArrayNewLength();
        }
        return @_Count * 4ul;
    }

    /// <summary>
    /// Shared size split: 0 bytes gives null, 4096 bytes or more go to allocateLargeBlock, and
    /// anything smaller uses new.
    /// </summary>
    internal static void* allocateRaw(ulong @_Bytes)
    {
        if (@_Bytes == 0)
        {
            return null;
        }
        if (@_Bytes >= 4096)
        {
            return allocateLargeBlock(@_Bytes);
        }
        return @new(@_Bytes);
    }

    /// <summary>
    /// Byte total for _Count wide characters. For example, 5 gives 10, and counts above
    /// long.MaxValue throw.
    /// </summary>
    internal static ulong charByteCount(ulong @_Count)
    {
        if (@_Count > long.MaxValue)
        {
            throwBadArrayNewLength();
        }
        return @_Count * 2ul;
    }

    internal static ulong sizeOf(ulong @_Count)
    {
        return @_Count;
    }

    internal static byte* unwrapPointer(byte** @_Val)
    {
        return *@_Val;
    }

    internal static uint* toAddress(uint* @_Arg)
    {
        return @_Arg;
    }

    internal static void constructElement(std.uint_allocator* @__unnamed000, uint* @_Ptr, uint* @t)
    {
        *@_Ptr = *@t;
    }

    /// <summary>
    /// Same placement new as above, overloaded on a different tag type. It also returns _Where
    /// without allocating.
    /// </summary>
    internal static void* @new(ulong @__unnamed000, void* @_Where, CppImplementationDetails.__clr_placement_new_t @__unnamed002)
    {
        return @_Where;
    }

    /// <summary>
    /// Searches each direct subdirectory of baseDir and loads the first copy of dllName found
    /// there, choosing the folder that matches the process bitness.
    /// </summary>
    internal static Assembly GetAssembly(string @baseDir, string @dllName)
    {
        Console.WriteLine("GetAssembly({0},{1})", @baseDir, @dllName);
        // A 64-bit process looks under Windows-x86-64 and a 32-bit process under Windows-x86, so a
        // DLL built for the other architecture is never found.
        var @platformFolder = Environment.Is64BitProcess ? "x86-64" : "x86";
        // If baseDir does not exist, this call throws outside the try block, and the exception
        // reaches the caller's catch instead of the loop's.
        foreach (var @item in Directory.GetDirectories(@baseDir))
        {
            try
            {
                // For example, a folder "C:\ext\Foo.ane" in a 64-bit process with dllName
                // "Foo.dll" gives "C:\ext\Foo.ane\META-INF\ANE\Windows-x86-64\Foo.dll".
                var @dllPath = @item + "\\META-INF\\ANE\\Windows-" + @platformFolder + "\\" + @dllName;
                if (!File.Exists(@dllPath))
                {
                    continue;
                }
                // LoadFile loads from this exact path. The first subdirectory that holds the file
                // wins, in the order GetDirectories returns them.
                return Assembly.LoadFile(@dllPath);
            }
            catch(FileLoadException @e)
            {
                // Each catch only logs the error, so a load failure in one folder moves the search
                // on to the next folder instead of ending it.
                Console.WriteLine(@e.Message);
            }
            catch(ArgumentException @e)
            {
                Console.WriteLine(@e.Message);
            }
            catch(FileNotFoundException @e)
            {
                Console.WriteLine(@e.Message);
            }
            catch(BadImageFormatException @e)
            {
                Console.WriteLine(@e.Message);
            }
            catch(Exception @e)
            {
                Console.WriteLine(@e.Message);
            }
        }
        Console.WriteLine("GetAssembly(): DLL NOT FOUND");
        // Returning null tells the resolver that nothing matched.
        return null;
    }

    /// <summary>
    /// AssemblyResolve handler. It picks the folder to search from the command line and passes the
    /// plain DLL name to GetAssembly.
    /// </summary>
    internal static Assembly? OnAssemblyResolve(object sender, ResolveEventArgs args)
    {
        try
        {
            var @commandLineArgs = Environment.GetCommandLineArgs();
            bool @hasExtDir = false;
            string? @extDir = null;
            for (var @i = 0; @i < @commandLineArgs.Length; @i++)
            {
                // The argument after "-extdir" is taken as the extensions folder, and forward
                // slashes are turned into backslashes to suit the Windows path built later. Only
                // the first "-extdir" is used.
                if (@commandLineArgs[@i].Equals("-extdir"))
                {
                    @hasExtDir = true;
                    @extDir = @commandLineArgs[@i + 1];
                    @extDir = @extDir.Replace("/", "\\");
                    break;
                }
            }
            char[] @separators = new char[] { ',', '\u0002' };
            var @dllName = args.Name.Split(@separators)[0] + ".dll";
            if (@hasExtDir)
            {
                return GetAssembly(Path.GetFullPath(@extDir!), @dllName);
            }
            // With no -extdir, the search falls back to META-INF\AIR\extensions beside the running
            // executable.
            var @extensionsDir = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule!.FileName) + "\\META-INF\\AIR\\extensions";
            return GetAssembly(@extensionsDir, @dllName);
        }
        catch(Exception @e)
        {
            // Any failure is logged and turned into a null result, so the exception does not leave
            // the event handler.
            Console.WriteLine(@e.Message);
        }
        return null;
    }

    internal static void RegisterAssemblyResolver()
    {
        // Resolution happens only after this registration, so it must run before the first load of
        // a managed library that the runtime cannot find alone.
        AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
    }

    /// <summary>
    /// Creates the shared ExtensionContext and controller once. A later call finds extContext set,
    /// skips creation, and only logs.
    /// </summary>
    internal static void InitController(void* context)
    {
        if (nativewebviewns.NativeWebViewInterface.extContext == null)
        {
            nativewebviewns.NativeWebViewInterface.extContext = new nativewebviewlibrary.ExtensionContext();
            // The native context pointer is wrapped in an IntPtr before the controller is built,
            // so the controller receives a context that is already set.
            nativewebviewns.NativeWebViewInterface.extContext.setContext(new IntPtr(context));
            nativewebviewns.NativeWebViewInterface.controller = new nativewebviewlibrary.NativeWebViewController(nativewebviewns.NativeWebViewInterface.extContext);
        }
        Console.WriteLine("InitController()::complete");
    }

    internal static void DisposeController(void* context)
    {
        // Disposes the shared controller. extContext is not cleared, so a later InitController
        // will not build a new controller.
        nativewebviewns.NativeWebViewInterface.controller.dispose();
    }

    internal static void* nativewebview_isSupportedFunction(void* ctx, void* funcData, uint @argc, void** @argv)
    {
        // The controller's answer is wrapped as an FRE Boolean by newBoolObject.
        return newBoolObject(nativewebviewns.NativeWebViewInterface.controller.isSupported());
    }

    internal static void* nativewebview_versionFunction(void* ctx, void* funcData, uint @argc, void** @argv)
    {
        return newStringObject(nativewebviewns.NativeWebViewInterface.controller.version());
    }

    internal static void* nativewebview_webView_disposeFunction(void* ctx, void* funcData, uint @argc, void** @argv)
    {
        // argv[0] carries the web view id. asId converts it, and argc is not checked before the
        // read.
        var @id = asId(@argv[0]);
        nativewebviewns.NativeWebViewInterface.controller.disposeWebView(@id);
        return null;
    }

    internal static void* nativewebview_webView_get_visibleFunction(void* ctx, void* funcData, uint @argc, void** @argv)
    {
        var @id = asId(@argv[0]);
        bool @visible = false;
        // getWebView may return null for an unknown or disposed id, in which case the reported
        // visibility stays false.
        var @webview = nativewebviewns.NativeWebViewInterface.controller.getWebView(@id);
        if (@webview != null)
        {
            @visible = @webview.getVisible();
        }
        return newBoolObject(@visible);
    }

    internal static void* nativewebview_webView_historyBackFunction(void* ctx, void* funcData, uint @argc, void** @argv)
    {
        var @id = asId(@argv[0]);
        // The navigation handlers below share one pattern: an unknown id is skipped without error,
        // and every handler returns null, which the caller receives as no value.
        var @webview = nativewebviewns.NativeWebViewInterface.controller.getWebView(@id);
        if (@webview != null)
        {
            @webview.historyBack();
        }
        return null;
    }

    internal static void* nativewebview_webView_historyForwardFunction(void* ctx, void* funcData, uint @argc, void** @argv)
    {
        var @id = asId(@argv[0]);
        var @webview = nativewebviewns.NativeWebViewInterface.controller.getWebView(@id);
        if (@webview != null)
        {
            @webview.historyForward();
        }
        return null;
    }

    internal static void* nativewebview_webView_stopFunction(void* ctx, void* funcData, uint @argc, void** @argv)
    {
        var @id = asId(@argv[0]);
        var @webview = nativewebviewns.NativeWebViewInterface.controller.getWebView(@id);
        if (@webview != null)
        {
            @webview.stop();
        }
        return null;
    }

    internal static void* nativewebview_webView_reloadFunction(void* ctx, void* funcData, uint @argc, void** @argv)
    {
        var @id = asId(@argv[0]);
        var @webview = nativewebviewns.NativeWebViewInterface.controller.getWebView(@id);
        if (@webview != null)
        {
            @webview.reload();
        }
        return null;
    }

    internal static void* nativewebview_webView_drawViewPortToBitmapDataFunction(void* ctx, void* funcData, uint @argc, void** @argv)
    {
        var @id = asId(@argv[0]);
        var @webview = nativewebviewns.NativeWebViewInterface.controller.getWebView(@id);
        if (@webview != null)
        {
            // Called for its side effect only; nothing about the drawing is returned to the
            // caller.
            @webview.drawViewPortToBitmapData();
        }
        return null;
    }

    internal static void* nativewebview_cookieManager_removeAllCookiesFunction(void* ctx, void* funcData, uint @argc, void** @argv)
    {
        // Acts on the controller's cookie manager as a whole and ignores all arguments.
        nativewebviewns.NativeWebViewInterface.controller.cookieManager().removeAllCookies();
        return null;
    }

    internal static void nativewebview_contextFinalizer(void* ctx)
    {
        // Context teardown disposes the same shared controller that DisposeController does.
        nativewebviewns.NativeWebViewInterface.controller.dispose();
    }

    internal static void NativeWebViewExtFinalizer(void* extData)
    {
    }

    [STAThread]
    internal static int NativeWebViewANEMain(HINSTANCE__* hModule, uint ul_reason_for_call, void* lpReserved)
    {
        // Returns 1 for every reason code and ignores the module handle and the reserved pointer.
        return 1;
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    internal static void @__ehvec_dtor(void* @ptr, ulong @size, int @count, delegate*<void*, void> @destructor)
    {
        // Widens count to ulong and forwards it to the overload that takes a 64-bit count.
        @__ehvec_dtor(@ptr, @size, (ulong)@count, @destructor);
    }

    internal static void throwNestedModuleLoadException(Exception innerException, Exception nestedException)
    {
        // Carries both the exception that stopped the load and the one raised during cleanup, so
        // neither is lost.
        throw new CrtImplementationDetails.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void throwModuleLoadException(string errorMessage)
    {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage);
    }

    internal static void throwModuleLoadException(string errorMessage, Exception innerException)
    {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage, innerException);
    }

    internal static void registerUninitializer(EventHandler handler)
    {
        // The handler is added to the shared uninitializer, which decides when it is invoked.
        CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool @__scrt_is_safe_for_managed_code()
    {
        // A reason value of 0 or 1 yields false; every other value yields true.
        switch (__scrt_native_dllmain_reason)
        {
            case 0:
            case 1:
                return false;
        }
        return true;
    }

    [SecuritySafeCritical]
    internal static int keepAliveCallback(void* cookie)
    {
        // Keeps a boxed constant alive and returns 0 whatever the cookie is.
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool isInitializationNeeded()
    {
        // Initialization is needed when per-process initializers exist but have not run, or when
        // native initializers exist, have not run, and native startup is still uninitialized.
        return (hasPerProcessInitializers() && !initializedPerProcess) || (hasNativeInitializers() && !initializedNative && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool getInitializedState()
    {
        return moduleInitialized;
    }

    internal static void resetDomainInitialized()
    {
        domainInitialized = 0;
    }

    internal static void resetUninitializeStarted()
    {
        uninitializeStarted = 0;
    }

    internal static void resetDomainEntered()
    {
        domainEntered = false;
    }

    internal static void resetProcessProgress()
    {
        processProgress = CrtImplementationDetails.Progress.NotStarted;
    }

    internal static void resetNativeProgress()
    {
        nativeProgress = CrtImplementationDetails.Progress.NotStarted;
    }

    internal static void resetDomainProgress()
    {
        domainProgress = CrtImplementationDetails.Progress.NotStarted;
    }

    internal static void resetVtableProgress()
    {
        vtableProgress = CrtImplementationDetails.Progress.NotStarted;
    }

    [SecuritySafeCritical]
    internal static void initializeDefaultDomain(CrtImplementationDetails.LanguageSupport* @t)
    {
        // The message is stored before the work starts, so a failure in
        // initializeDefaultDomainCore is reported with this text through getMessage.
        setMessage((gcroot*)@t, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        initializeDefaultDomainCore();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void initializeUninitializer(CrtImplementationDetails.LanguageSupport* @t)
    {
        // Replaces the failure message before registering onDomainUnload, which ties later domain
        // unloads to the exit callbacks.
        setMessage((gcroot*)@t, "The C++ module failed to load during registration for the unload events.\n");
        registerUninitializer(new EventHandler(onDomainUnload));
    }

    [SecurityCritical]
    internal static void runAppExitCallbacks()
    {
        _app_exit_callback();
    }

    [SecurityCritical]
    internal static int exitCallback(void* cookie)
    {
        // The managed exit callbacks run before the flags are cleared. _cexit and the reset to
        // uninitialized happen only when startedNativeRuntime was set, and it is cleared right after
        // so a second call does not repeat them.
        _exit_callback();
        initializedPerProcess = false;
        if (startedNativeRuntime)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            startedNativeRuntime = false;
        }
        initializedNative = false;
        return 0;
    }

    [SecurityCritical]
    [PrePrepareMethod]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void onDomainUnload(object? @A_0, EventArgs @A_1)
    {
        // Cleanup needs the domain to be initialized and this to be the first call. Exchange
        // returns the old value, so a second call reads 1 and does nothing.
        if (domainInitialized != 0 && Interlocked.Exchange(ref uninitializeStarted, 1) == 0)
        {
            // The decrement is atomic, so only the domain that takes the count to 0 runs
            // cleanupLastDomain, and only after its own exit callbacks.
            bool @lastDomain = Interlocked.Decrement(ref domainCount) == 0;
            runAppExitCallbacks();
            if (@lastDomain)
            {
                cleanupLastDomain();
            }
        }
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void cleanupOnFailure(CrtImplementationDetails.LanguageSupport* @t, Exception? innerException)
    {
        try
        {
            bool @lastDomain = Interlocked.Decrement(ref domainCount) == 0;
            runAppExitCallbacks();
            if (@lastDomain)
            {
                cleanupLastDomain();
            }
        }
        catch(Exception @nestedException)
        {
            // innerException can be null when the original failure was not an Exception; the
            // nested exception is built with it as it is.
            throwNestedModuleLoadException(innerException!, @nestedException);
        }
        catch
        {
            throwNestedModuleLoadException(innerException!, null!);
        }
    }

    [SecurityCritical]
    internal static CrtImplementationDetails.LanguageSupport* constructLanguageSupport(CrtImplementationDetails.LanguageSupport* @t)
    {
        // Gives the language-support object a GC handle whose target starts as null. setMessage,
        // getMessage and freeHandle all need that handle to exist.
        allocHandle((gcroot*)@t);
        return @t;
    }

    [SecurityCritical]
    internal static void destroyLanguageSupport(CrtImplementationDetails.LanguageSupport* @t)
    {
        // Frees the handle created by constructLanguageSupport. freeHandle also nulls the slot.
        freeHandle((gcroot*)@t);
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void initializeModule(CrtImplementationDetails.LanguageSupport* @t)
    {
        bool @incremented = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            // Sets the default failure text before any stage runs. Later calls to setMessage
            // replace it, so the text reported is the last one set.
            setMessage((gcroot*)@t, "The C++ module failed to load.\n");
            // The empty try with the increment in its finally places both the increment and the
            // flag inside a constrained region, so the flag records exactly whether the count was
            // raised.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref domainCount);
                @incremented = true;
            }
            runInitializationStages(@t);
        }
        catch(Exception @exception)
        {
            // cleanupOnFailure is called only when the increment happened, so the domain count is
            // never lowered without first being raised.
            if (@incremented)
            {
                cleanupOnFailure(@t, @exception);
            }
            // The load failure is rethrown as a ModuleLoadException that carries the current
            // message and the original exception.
            throwModuleLoadException(getMessage((gcroot*)@t), @exception);
        }
        catch
        {
            if (@incremented)
            {
                cleanupOnFailure(@t, null);
            }
            throwModuleLoadException(getMessage((gcroot*)@t), null!);
        }
    }

    [SecuritySafeCritical]
    internal static string getMessage(gcroot* @t)
    {
        // The gcroot's first word holds the GCHandle as a pointer. It is turned back into a
        // handle, and the target is read as a string.
        var @handle = GCHandle.FromIntPtr(new IntPtr(*(void**)@t));
        return (string)@handle.Target!;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static gcroot* setMessage(gcroot* @t, string @message)
    {
        // Replaces the handle's target in place. The handle itself, and so the pointer stored in
        // t, stays the same.
        var @handle = GCHandle.FromIntPtr(new IntPtr(*(void**)@t));
        @handle.Target = @message;
        return @t;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void freeHandle(gcroot* @t)
    {
        // Frees the handle and then nulls the slot, so no stale handle pointer is left behind.
        var @handle = GCHandle.FromIntPtr(new IntPtr(*(void**)@t));
        @handle.Free();
        *(void**)@t = null;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static gcroot* allocHandle(gcroot* @t)
    {
        *(void**)@t = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToPointer();
        return @t;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static ValueType? getLockHandle()
    {
        // Returns the GCHandle boxed as a ValueType, or null when no handle has been stored.
        if (lockHandle != null)
        {
            return GCHandle.FromIntPtr(new IntPtr(lockHandle));
        }
        return null;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void setLockObject(object? @value)
    {
        // Clears the stored handle before allocLockHandle stores a new one for the value.
        lockHandle = null;
        allocLockHandle(@value);
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool isLockCreated()
    {
        return getLockObject() != null;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void addLockRef()
    {
        // The first holder creates the lock object and resets the count, so counting always starts
        // from zero for a new lock.
        if (!isLockCreated())
        {
            setLockObject(new object());
            lockRefCount = 0;
        }
        lockRefCount++;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void releaseLockRef()
    {
        // When the count returns to zero, the lock handle is freed, and the next addLockRef
        // creates a new object.
        lockRefCount--;
        if (lockRefCount == 0)
        {
            freeLockHandle();
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void enterLock()
    {
        // enterLock and exitLock assume the lock object exists. The try versions check
        // isLockCreated first and report whether they acted.
        Monitor.Enter(getLockObject());
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void exitLock()
    {
        Monitor.Exit(getLockObject());
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool tryEnterLock()
    {
        bool result = false;
        if (isLockCreated())
        {
            enterLock();
            result = true;
        }
        return result;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool tryExitLock()
    {
        bool result = false;
        if (isLockCreated())
        {
            exitLock();
            result = true;
        }
        return result;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool acquireLockRef()
    {
        // Adds a reference, creating the lock if needed, and reports whether a lock object now
        // exists.
        addLockRef();
        return isLockCreated();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void releaseLock()
    {
        releaseLockRef();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static int _initatexit_m()
    {
        int result = 0;
        // The managed exit list is set up only when a lock reference was acquired. Otherwise it
        // stays untouched and the method returns 0.
        if (acquireLockRef())
        {
            // Allocates a 256-byte block and stores its address encoded. begin and end start
            // equal, which marks an empty list with a capacity of 32.
            var @baseAddress = Marshal.AllocHGlobal(256);
            __onexitbegin_m = (delegate*<void>*)EncodePointer(@baseAddress.ToPointer());
            __onexitend_m = __onexitbegin_m;
            __exit_list_size = 32;
            result = 1;
        }
        return result;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static int _initatexit_app_domain()
    {
        // Same setup for the per-domain list, except the result is 1 even when no lock reference
        // was acquired.
        if (acquireLockRef())
        {
            var baseAddress = Marshal.AllocHGlobal(256);
            @__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(baseAddress.ToPointer());
            @__onexitend_app_domain = @__onexitbegin_app_domain;
            @__exit_list_size_app_domain = 32;
        }
        return 1;
    }

    [DebuggerStepThrough]
    internal static ModuleHandle getModuleHandle()
    {
        // Uses the module that defines ThisModule, so method tokens are resolved against this
        // module's metadata.
        return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static delegate*<void*> resolveMethod(delegate*<void*> @methodToken)
    {
        // The incoming pointer value is treated as a metadata token: it is cut to int, resolved to
        // a method handle in this module, and returned as that method's native entry point.
        return (delegate*<void*>)getModuleHandle().ResolveMethodHandle((int)(nint)@methodToken).GetFunctionPointer().ToPointer();
    }
}
