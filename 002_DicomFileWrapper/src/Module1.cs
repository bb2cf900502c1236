/*
 * Holds module-wide state, native entry points and small helpers for a managed wrapper around
 * DCMTK DICOM reading and writing. The extern declarations reach native code for file formats,
 * datasets, tags, streams, locale data and C++ exception support. The helper methods work on raw
 * memory: fixed byte strides, reinterpreting a container pointer as its allocator, and one shared
 * allocation rule where requests of 4096 bytes or more go to bfj, smaller non-zero ones to @new,
 * and zero to null. The rest manages module start-up and teardown: an atomic reference count, a
 * GCHandle that holds the failure message, a reference-counted lock object, and encoded
 * exit-callback lists in unmanaged memory.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;
using System.Threading;

/// <summary>
/// Static holder only: every member is static, so no instance of Module1 is ever used and all state
/// is shared by the whole module.
/// </summary>
internal class Module1
{
	/// <summary>
	/// Acts as a once-only latch for DomainUnload: Interlocked.Exchange sets it to 1, and only the
	/// caller that saw 0 goes on to tear down. ResetUninitialized puts it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int s_uninitialized;

	/// <summary>
	/// One of several b.Progress markers. In this class the only write is ResetInitializedVtables
	/// setting it to (b.Progress)0.
	/// </summary>
	[FixedAddressValueType]
	internal static b.Progress s_initializedVtables;

	/// <summary>
	/// Cleared to (b.Progress)0 by ResetInitializedNative. No other member here reads or writes it.
	/// </summary>
	[FixedAddressValueType]
	internal static b.Progress s_initializedNative;

	/// <summary>
	/// DomainUnload treats a value of 0 as "nothing to tear down" and returns at once.
	/// ResetInitialized writes 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int s_initialized;

	/// <summary>
	/// Cleared by ResetIsDefaultDomain. No member shown reads it.
	/// </summary>
	[FixedAddressValueType]
	internal static bool s_isDefaultDomain;

	/// <summary>
	/// Cleared to (b.Progress)0 by ResetInitializedPerProcess.
	/// </summary>
	[FixedAddressValueType]
	internal static b.Progress s_initializedPerProcess;

	/// <summary>
	/// Cleared to (b.Progress)0 by ResetInitializedPerAppDomain.
	/// </summary>
	[FixedAddressValueType]
	internal static b.Progress s_initializedPerAppDomain;

	/// <summary>
	/// End of the per-domain exit-callback list. _initatexit_app_domain sets it equal to
	/// __onexitbegin_app_domain, so a new list starts with no entries.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Raw GCHandle value for the lock object. GetLockHandle reads null here as "no handle".
	/// SetLockObject nulls it before it hands the new object to bwn.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static void* s_lockHandle;

	/// <summary>
	/// Counts InitializeLock callers. AddLockRef restarts it at 0 whenever no lock object exists,
	/// and RemoveLockRef calls bwp when it drops to 0. Calls must stay balanced.
	/// </summary>
	[FixedAddressValueType]
	internal static int s_lockRefCount;

	/// <summary>
	/// Capacity of the per-domain exit list in slots. It is set to 32 because the 256 bytes from
	/// AllocHGlobal hold 32 pointers of 8 bytes each.
	/// </summary>
	[FixedAddressValueType]
	internal static ulong __exit_list_size_app_domain;

	/// <summary>
	/// Start of the per-domain exit list. It stores the value returned by EncodePointer, so it has
	/// to go through DecodePointer before anyone dereferences it.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// DecodePointer from KERNEL32 reverses EncodePointer. The exit-list pointers set up in
	/// _initatexit_m and _initatexit_app_domain are stored encoded and need this call before use.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* DecodePointer(void* _Ptr);

	/// <summary>
	/// EncodePointer from KERNEL32 turns a pointer into a process-specific encoded value. The two
	/// atexit initializers keep their list base only in this encoded form.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	public unsafe static extern void* EncodePointer(void* _Ptr);

	/// <summary>
	/// Declares a native entry point with the Cdecl calling convention and SetLastError. Like the
	/// other externs here, it has no managed body and runs entirely in unmanaged code.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe _Cvtvec* GetCvtVec(std._Locinfo* p0, _Cvtvec* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe ushort* LocinfoGetWideDays(std._Locinfo* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe ushort* LocinfoGetWideMonths(std._Locinfo* p0);

	/// <summary>
	/// Its DcmDataDictionary* result has the same type as the first argument of DictionaryAddEntry,
	/// which is how a dictionary entry reaches the global dictionary.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DcmDataDictionary* DictionaryWriteLock(GlobalDcmDataDictionary* p0);

	/// <summary>
	/// Takes the same GlobalDcmDataDictionary* as DictionaryWriteLock. Call it once for each
	/// successful DictionaryWriteLock.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DictionaryUnlock(GlobalDcmDataDictionary* p0);

	/// <summary>
	/// Returns a one-byte bool, marshalled through UnmanagedType.U1, that reports on the global
	/// dictionary passed in.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static extern unsafe bool IsDictionaryLoaded(GlobalDcmDataDictionary* p0);

	/// <summary>
	/// Fills the DcmVR at p0 from p1. ConstructVR calls it after writing the first field itself.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void SetVR(DcmVR* p0, DcmEVR p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _invalid_parameter_noinfo_noreturn();

	/// <summary>
	/// Builds a DcmDictEntry in caller-supplied storage p0 from group p1, element p2, a VR, strings
	/// and bounds. The result has the DcmDictEntry* type that DictionaryAddEntry takes.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DcmDictEntry* ConstructDictEntry(DcmDictEntry* p0, ushort p1, ushort p2, DcmVR* p3, sbyte* p4, int p5, int p6, sbyte* p7, [MarshalAs(UnmanagedType.U1)] bool p8, sbyte* p9);

	/// <summary>
	/// Builds an output buffer stream over the caller's memory p1, which is p2 bytes long. The
	/// matching teardown is DestroyOutputBufferStream.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DcmOutputBufferStream* ConstructOutputBufferStream(DcmOutputBufferStream* p0, void* p1, long p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void DestroyOutputBufferStream(DcmOutputBufferStream* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void free(void* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __CxxQueryExceptionSize();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void* NewArray(ulong p0);

	/// <summary>
	/// Stream status and position queries. Each one takes the DcmOutputStream base pointer, not the
	/// buffer stream type.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static extern unsafe bool OutputStreamGood(DcmOutputStream* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void OutputStreamFlush(DcmOutputStream* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe long OutputStreamTell(DcmOutputStream* p0);

	/// <summary>
	/// This entry and the __Cxx* and __current_exception* externs around it are hooks into the
	/// native C++ exception runtime. None of them is called from this class.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __CxxDetectRethrow(void* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	/// <summary>
	/// Adds entry p1 to dictionary p0. p0 is the pointer that DictionaryWriteLock returns.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DictionaryAddEntry(DcmDataDictionary* p0, DcmDictEntry* p1);

	/// <summary>
	/// DestroyExceptionPtr calls this to end a std.exception_ptr.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	internal static extern unsafe void __ExceptionPtrDestroy(void* p0);

	/// <summary>
	/// Sized native deallocation. The byte count must match the allocation, as in DeleteReader
	/// (16), DeleteWriter (8) and DeallocateTreeNode (88).
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void delete(void* p0, ulong p1);

	/// <summary>
	/// Exception-data copy and destroy hooks, paired by their __std_exception_data arguments.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void ThrowLengthError(sbyte* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	internal static extern void ThrowBadAlloc();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void __ExceptionPtrCopy(void* p0, void* p1);

	/// <summary>
	/// Plain sized native allocation. AllocateBytes uses it for any size, while the threshold
	/// helpers use it only for requests from 1 to 4095 bytes.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* @new(ulong p0);

	/// <summary>
	/// Native string duplicate of the zero-terminated p0.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe sbyte* strdup(sbyte* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

	/// <summary>
	/// Native memmove. By the C library rule it handles overlapping source and destination, so
	/// MoveChars can shift text inside one buffer.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	internal static extern unsafe void* memmove(void* p0, void* p1, ulong p2);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void* calloc(ulong p0, ulong p1);

	/// <summary>
	/// Converts one multibyte sequence to a wide char using the conversion data p4 that GetCvtVec
	/// fills.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	internal static extern unsafe int _Mbrtowc(char* p0, sbyte* p1, ulong p2, _Mbstatet* p3, _Cvtvec* p4);

	/// <summary>
	/// Mutex and SharedObject constructors paired with their Destroy calls. Each works on
	/// caller-supplied storage.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe dcmtk.log4cplus.thread.Mutex* ConstructMutex(dcmtk.log4cplus.thread.Mutex* p0, dcmtk.log4cplus.thread.Mutex.Type p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void DestroyMutex(dcmtk.log4cplus.thread.Mutex* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void ConstructSharedObject(dcmtk.log4cplus.helpers.SharedObject* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DestroySharedObject(dcmtk.log4cplus.helpers.SharedObject* p0);

	/// <summary>
	/// Releases a block of p1 bytes at p0.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void DeallocateBlock(void* p0, ulong p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	internal static extern unsafe void __std_exception_destroy(__std_exception_data* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	internal static extern unsafe void DestroyLockObject(std.eo* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	internal static extern unsafe void DestroyInitObject(std.eu* p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void DestroyLocaleInfo(std.fc* p0);

	/// <summary>
	/// These externs take std.fc, std.eo and std.eu pointers and build, query or destroy locale and
	/// lock objects in caller storage.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe std.eo* ConstructLockObject(std.eo* p0, std.fc* p1, int p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe std.eu* ConstructInitObject(std.eu* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe sbyte* LocaleInfoGetDays(std.fc* p0);

	/// <summary>
	/// The four-argument LocaleInfoInit overload. A three-argument overload is declared further
	/// down, and the C# argument count picks between them.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void LocaleInfoInit(std.fc* p0, sbyte* p1, sbyte* p2, sbyte* p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe sbyte* LocaleInfoGetMonths(std.fc* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void LocaleInfoAddCategories(std.fc* p0, sbyte* p1, sbyte* p2, sbyte* p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	internal static extern unsafe void LocaleInfoSetCategory(std.fc* p0, int p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe sbyte* LocaleInfoGetFalseName(std.fc* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	internal static extern unsafe sbyte* LocaleInfoGetTrueName(std.fc* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	internal static extern unsafe sbyte* LocaleInfoGetName(std.fc* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	internal static extern unsafe sbyte* LocaleInfoGetDateOrder(std.fc* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	internal static extern unsafe void LocaleInfoInit(std.fc* p0, sbyte* p1, sbyte* p2);

	/// <summary>
	/// Builds the std.fc object in place. The LocaleInfo* getters and setters below take that same
	/// pointer.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe std.fc* ConstructLocaleInfo(std.fc* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe sbyte* LocaleInfoGetLocaleName(std.fc* p0);

	/// <summary>
	/// Copy-construct, destroy and assign for DcmPolymorphOBOW. AssignOverlayData goes through
	/// AssignPolymorphOBOW.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DcmPolymorphOBOW* CopyConstructPolymorphOBOW(DcmPolymorphOBOW* p0, DcmPolymorphOBOW* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void DestroyPolymorphOBOW(DcmPolymorphOBOW* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DcmPolymorphOBOW* AssignPolymorphOBOW(DcmPolymorphOBOW* p0, DcmPolymorphOBOW* p1);

	/// <summary>
	/// Registers JPEG decoders with three enum options and three one-byte bool flags.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void RegisterJpegDecoders(E_DecompressionColorSpaceConversion p0, E_UIDCreation p1, E_PlanarConfiguration p2, [MarshalAs(UnmanagedType.U1)] bool p3, [MarshalAs(UnmanagedType.U1)] bool p4, [MarshalAs(UnmanagedType.U1)] bool p5);

	/// <summary>
	/// Builds an OFFilename from a zero-terminated string, with a one-byte bool flag.
	/// DestroyFilename releases it, and ConstructDicomDir takes the result.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe OFFilename* ConstructFilename(OFFilename* p0, sbyte* p1, [MarshalAs(UnmanagedType.U1)] bool p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void DestroyFilename(OFFilename* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static extern unsafe bool InputStreamGood(DcmInputStream* p0);

	/// <summary>
	/// Applies two double values and an optional description string to a DiMonoImage, and returns
	/// an int status.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe int SetWindow(DiMonoImage* p0, double p1, double p2, sbyte* p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe DcmFileFormat* CopyConstructFileFormat(DcmFileFormat* p0, DcmFileFormat* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DcmFileFormat* ConstructFileFormat(DcmFileFormat* p0);

	/// <summary>
	/// GetMetaInfo and GetDataset return the two parts of a DcmFileFormat.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe DcmMetaInfo* GetMetaInfo(DcmFileFormat* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe DcmDataset* GetDataset(DcmFileFormat* p0);

	/// <summary>
	/// DcmStack lifecycle plus top and pop. StackPop and StackTop both return DcmObject*.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DcmStack* ConstructStack(DcmStack* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DestroyStack(DcmStack* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DcmObject* StackTop(DcmStack* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe DcmObject* StackPop(DcmStack* p0);

	/// <summary>
	/// Registers JPEG-LS decoders with two enum options and one bool flag.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void RegisterJpegLsDecoders(JLS_UIDCreation p0, JLS_PlanarConfiguration p1, [MarshalAs(UnmanagedType.U1)] bool p2);

	/// <summary>
	/// FindAndGet* family: each takes the item to search, caller-supplied OFCondition storage, a
	/// tag key and an output location, and returns an OFCondition*.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe OFCondition* FindAndGetOFString(DcmItem* p0, OFCondition* p1, DcmTagKey* p2, OFString* p3, [MarshalAs(UnmanagedType.U1)] bool p4);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe OFCondition* FindAndGetUint8Array(DcmItem* p0, OFCondition* p1, DcmTagKey* p2, byte** p3, uint* p4, [MarshalAs(UnmanagedType.U1)] bool p5);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe OFCondition* FindAndGetUint16(DcmItem* p0, OFCondition* p1, DcmTagKey* p2, ushort* p3, uint p4, [MarshalAs(UnmanagedType.U1)] bool p5);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe OFCondition* FindAndGetUint16Array(DcmItem* p0, OFCondition* p1, DcmTagKey* p2, ushort** p3, uint* p4, [MarshalAs(UnmanagedType.U1)] bool p5);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe OFCondition* FindAndGetSequence(DcmItem* p0, OFCondition* p1, DcmTagKey* p2, DcmSequenceOfItems** p3, [MarshalAs(UnmanagedType.U1)] bool p4, [MarshalAs(UnmanagedType.U1)] bool p5);

	/// <summary>
	/// Reads the transfer syntax recorded on a dataset. ConstructDicomImage takes that
	/// E_TransferSyntax as its third argument.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe E_TransferSyntax GetOriginalXfer(DcmDataset* p0);

	/// <summary>
	/// Builds a DicomImage from a DcmObject, a transfer syntax and three uint values.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe DicomImage* ConstructDicomImage(DicomImage* p0, DcmObject* p1, E_TransferSyntax p2, uint p3, uint p4, uint p5);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe DiRegister* ConstructDiRegister(DiRegister* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void DestroyDiRegister(DiRegister* p0);

	/// <summary>
	/// Construction, buffer setting, end-of-stream marking, buffer release and destruction for an
	/// input buffer stream. All of them take the same DcmInputBufferStream*.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DcmInputBufferStream* ConstructInputBufferStream(DcmInputBufferStream* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DestroyInputBufferStream(DcmInputBufferStream* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void InputBufferStreamSetBuffer(DcmInputBufferStream* p0, void* p1, long p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void InputBufferStreamSetEos(DcmInputBufferStream* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void InputBufferStreamReleaseBuffer(DcmInputBufferStream* p0);

	/// <summary>
	/// Default OFString constructor. DestroyString releases any OFString built by these overloads.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe OFString* ConstructString(OFString* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DestroyString(OFString* p0);

	/// <summary>
	/// Builds a DcmDicomDir from an OFFilename and a string. DicomDirError reports its status and
	/// GetRootRecord returns its root record.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe DcmDicomDir* ConstructDicomDir(DcmDicomDir* p0, OFFilename* p1, sbyte* p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void DestroyDicomDir(DcmDicomDir* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe OFCondition* DicomDirError(DcmDicomDir* p0, OFCondition* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DcmDirectoryRecord* GetRootRecord(DcmDicomDir* p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void ThrowOutOfRange(sbyte* p0);

	/// <summary>
	/// OFString constructor overloads take a copy source with two ulong bounds, or a
	/// zero-terminated string further down.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe OFString* ConstructString(OFString* p0, OFString* p1, ulong p2, ulong p3);

	/// <summary>
	/// DcmTag constructors overloaded by argument shape: a copy, group/element with a VR,
	/// group/element with a name, a tag key with a name, or default.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe DcmTag* ConstructTag(DcmTag* p0, DcmTag* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DcmTag* ConstructTag(DcmTag* p0, ushort p1, ushort p2, DcmVR* p3);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DcmTag* ConstructTag(DcmTag* p0, ushort p1, ushort p2, sbyte* p3);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DcmTag* ConstructTag(DcmTag* p0, DcmTagKey* p1, sbyte* p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DcmTag* ConstructTag(DcmTag* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void DestroyTag(DcmTag* p0);

	/// <summary>
	/// Creates an element for tag p2, writing its status into p0 and its new object through p1.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe OFCondition* CreateElement(OFCondition* p0, sbyte* p1, DcmTag* p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe OFCondition* FindAndGetOFStringAt(DcmItem* p0, OFCondition* p1, DcmTagKey* p2, OFString* p3, uint p4, [MarshalAs(UnmanagedType.U1)] bool p5);

	/// <summary>
	/// Looks up or creates a sequence item under tag p2 at index p4, and returns the item through
	/// p3.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe OFCondition* FindOrCreateSequenceItem(DcmItem* p0, OFCondition* p1, DcmTag* p2, DcmItem** p3, int p4);

	/// <summary>
	/// PutAndInsert* family: each stores a value under tag p2 in item p0, reports status through
	/// p1, and takes a trailing one-byte bool.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe OFCondition* PutAndInsertString(DcmItem* p0, OFCondition* p1, DcmTag* p2, sbyte* p3, [MarshalAs(UnmanagedType.U1)] bool p4);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe OFCondition* PutAndInsertOFString(DcmItem* p0, OFCondition* p1, DcmTag* p2, OFString* p3, [MarshalAs(UnmanagedType.U1)] bool p4);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe OFCondition* PutAndInsertUint8Array(DcmItem* p0, OFCondition* p1, DcmTag* p2, byte* p3, uint p4, [MarshalAs(UnmanagedType.U1)] bool p5);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe OFCondition* PutAndInsertUint16(DcmItem* p0, OFCondition* p1, DcmTag* p2, ushort p3, uint p4, [MarshalAs(UnmanagedType.U1)] bool p5);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe OFCondition* PutAndInsertUint16Array(DcmItem* p0, OFCondition* p1, DcmTag* p2, ushort* p3, uint p4, [MarshalAs(UnmanagedType.U1)] bool p5);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe OFCondition* PutAndInsertSint16(DcmItem* p0, OFCondition* p1, DcmTag* p2, short p3, uint p4, [MarshalAs(UnmanagedType.U1)] bool p5);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe OFCondition* PutAndInsertUint32(DcmItem* p0, OFCondition* p1, DcmTag* p2, uint p3, uint p4, [MarshalAs(UnmanagedType.U1)] bool p5);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe OFCondition* InsertEmptyElement(DcmItem* p0, OFCondition* p1, DcmTag* p2, [MarshalAs(UnmanagedType.U1)] bool p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe OFString* ConstructString(OFString* p0, sbyte* p1);

	/// <summary>
	/// Runtime hooks for exception filtering and process exit. _cexit is called from
	/// UninitializeDefaultDomain.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	internal static extern unsafe void** __current_exception_context();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	internal static extern void terminate();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void** __current_exception();

	/// <summary>
	/// Returns an identifier for the current fiber from native code.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* _getFiberPtrId();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _cexit();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern void Sleep(uint p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	internal static extern void abort();

	/// <summary>
	/// Initializes the native security cookie.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __security_init_cookie();

	/// <summary>
	/// Placement form: returns _Where unchanged and allocates nothing. _Size is ignored, and the
	/// third parameter's type only selects this overload.
	/// </summary>
	internal unsafe static void* @new(ulong _Size, void* _Where, h.__clr_placement_new_t _Tag)
	{
		return _Where;
	}

	/// <summary>
	/// Matching placement delete. It has no body, because the placement new above allocated
	/// nothing.
	/// </summary>
	internal unsafe static void @delete(void* _Ptr, void* _Where, h.__clr_placement_new_t _Tag)
	{
	}

	/// <summary>
	/// Two-argument placement form, which also returns _Where unchanged.
	/// </summary>
	internal unsafe static void* @new(ulong _Size, void* _Where)
	{
		return _Where;
	}

	/// <summary>
	/// Reports the largest stream size as long.MaxValue, 9223372036854775807.
	/// </summary>
	internal static long MaxStreamSize()
	{
		return long.MaxValue;
	}

	/// <summary>
	/// Ends the exception_ptr in place by forwarding to the native destroy hook.
	/// </summary>
	internal unsafe static void DestroyExceptionPtr(std.exception_ptr* self)
	{
		__ExceptionPtrDestroy(self);
	}

	/// <summary>
	/// Copies _Rhs into self through the native copy hook and returns self, so assignments can
	/// chain.
	/// </summary>
	[SpecialName]
	internal unsafe static std.exception_ptr* AssignExceptionPtr(std.exception_ptr* self, std.exception_ptr* _Rhs)
	{
		__ExceptionPtrCopy(self, _Rhs);
		return self;
	}

	internal unsafe static void* AllocateBytes(ulong _Bytes)
	{
		return @new(_Bytes);
	}

	/// <summary>
	/// Identity, because these elements are one byte each: a length of 10 means 10 bytes.
	/// </summary>
	internal static ulong ConvertSize(ulong _Len)
	{
		return _Len;
	}

	/// <summary>
	/// Container bookkeeping hooks with empty bodies. Calling them leaves both containers
	/// unchanged.
	/// </summary>
	internal unsafe static void ContainerOrphanAll(std._Container_base0* self)
	{
	}

	internal unsafe static void ContainerSwapProxy(std._Container_base0* self, std._Container_base0* _Right)
	{
	}

	internal unsafe static void ContainerAllocProxy(std._Container_base0* self, std._Fake_allocator* _Al)
	{
	}

	/// <summary>
	/// Copies only the first 8 bytes, the single pointer field, from _Right into self.
	/// </summary>
	internal unsafe static std._Iterator_base12* AssignIteratorBase(std._Iterator_base12* self, std._Iterator_base12* _Right)
	{
		*(long*)self = *(long*)_Right;
		return self;
	}

	/// <summary>
	/// Returns self without touching _Al or _Container, so the proxy carries no state.
	/// </summary>
	internal unsafe static std._Fake_proxy_ptr_impl* ConstructFakeProxy(std._Fake_proxy_ptr_impl* self, std._Fake_allocator* _Al, std._Container_base0* _Container)
	{
		return self;
	}

	internal unsafe static void DestroyFakeProxy(std._Fake_proxy_ptr_impl* self)
	{
	}

	/// <summary>
	/// Writes the first 32-bit field of the VR, then calls SetVR with the requested evr. The caller
	/// gets back the same self pointer.
	/// </summary>
	internal unsafe static DcmVR* ConstructVR(DcmVR* self, DcmEVR evr)
	{
		DcmVR* result = self;
		*(int*)self = 43;
		SetVR(self, evr);
		return result;
	}

	[SpecialName]
	internal unsafe static DcmVR* AssignVR(DcmVR* self, DcmVR* avr)
	{
		DcmVR* result = self;
		*(int*)self = *(int*)avr;
		return result;
	}

	[SpecialName]
	internal unsafe static OFExplicitBool* AssignExplicitBool(OFExplicitBool* self, OFExplicitBool* rhs)
	{
		OFExplicitBool* result = self;
		*(byte*)self = *(byte*)rhs;
		return result;
	}

	/// <summary>
	/// Adds _Pos to the data pointer stored in the first 8 bytes. _Pos is not compared with any
	/// size, so it must be below the vector length. For example, base 0x1000 with _Pos 5 gives
	/// 0x1005.
	/// </summary>
	internal unsafe static byte* ByteVectorAt(std.du* self, ulong _Pos)
	{
		return (byte*)(*(long*)self + (long)_Pos);
	}

	[SpecialName]
	internal unsafe static dy* AssignPointerHolder(dy* self, dy* x)
	{
		dy* result = self;
		*(long*)self = *(long*)x;
		return result;
	}

	/// <summary>
	/// These string-pair and string-value destructors have empty bodies, so nothing is released
	/// here. Buffers are freed elsewhere.
	/// </summary>
	internal unsafe static void DestroyWideStringPair(std.fn* self)
	{
	}

	internal unsafe static void DestroyNarrowStringPair(std.fo* self)
	{
	}

	internal unsafe static void DestroyWideStringVal(std.fr* self)
	{
	}

	internal unsafe static void DestroyNarrowStringVal(std.fs* self)
	{
	}

	/// <summary>
	/// The allocator sits at offset 0 of the wide string, so the string pointer is reused as the
	/// allocator pointer. The const variant does the same.
	/// </summary>
	internal unsafe static std.fy* WideStringGetAlloc(std.di* self)
	{
		return (std.fy*)self;
	}

	internal unsafe static std.fy* WideStringGetAllocConst(std.di* self)
	{
		return (std.fy*)self;
	}

	internal unsafe static void DestroyWideStringBuffer(std.fr._Bxty* self)
	{
	}

	/// <summary>
	/// Returns self and ignores _Al, because the allocator has no state to copy.
	/// </summary>
	internal unsafe static std.fy* CopyWideAllocator(std.fy* self, std.fy* _Al)
	{
		return self;
	}

	/// <summary>
	/// As with wide strings, the narrow string's allocator lives at offset 0.
	/// </summary>
	internal unsafe static std.ga* StringGetAlloc(std.dh* self)
	{
		return (std.ga*)self;
	}

	internal unsafe static std.ga* StringGetAllocConst(std.dh* self)
	{
		return (std.ga*)self;
	}

	internal unsafe static void DestroyStringBuffer(std.fs._Bxty* self)
	{
	}

	internal unsafe static std.ga* CopyAllocator(std.ga* self, std.ga* _Al)
	{
		return self;
	}

	/// <summary>
	/// Returns _Left on a tie: both 5 gives _Left, while 5 and 7 gives _Right. The result is a
	/// pointer to one of the inputs, not a copy.
	/// </summary>
	internal unsafe static ulong* MaxOf(ulong* _Left, ulong* _Right)
	{
		return (*_Left >= *_Right) ? _Left : _Right;
	}

	internal unsafe static std.fy* WidePairGetFirst(std.fn* self)
	{
		return (std.fy*)self;
	}

	internal unsafe static std.fy* WidePairGetFirstConst(std.fn* self)
	{
		return (std.fy*)self;
	}

	/// <summary>
	/// Swap hook with an empty body.
	/// </summary>
	internal unsafe static void WideStringSwapProxy(std.di* self, std.di* _Right)
	{
	}

	internal unsafe static ulong WideStringMaxSize(std.di* self)
	{
		return 9223372036854775806uL;
	}

	internal unsafe static char* AllocateWideChars(std.fy* self, ulong _Count)
	{
		if (_Count > 9223372036854775807L)
		{
			azo();
		}
		ulong byteCount = _Count * 2;
		void* memory;
		if (byteCount >= 4096)
		{
			memory = bfj(byteCount);
		}
		else if (byteCount != 0)
		{
			memory = @new(byteCount);
		}
		else
		{
			memory = null;
		}
		return (char*)memory;
	}

	/// <summary>
	/// Returns the pair itself as its first member, the allocator at offset 0.
	/// </summary>
	internal unsafe static std.ga* StringPairGetFirst(std.fo* self)
	{
		return (std.ga*)self;
	}

	internal unsafe static std.ga* StringPairGetFirstConst(std.fo* self)
	{
		return (std.ga*)self;
	}

	internal unsafe static void StringSwapProxy(std.dh* self, std.dh* _Right)
	{
	}

	/// <summary>
	/// The narrow string size limit is long.MaxValue.
	/// </summary>
	internal unsafe static ulong StringMaxSize(std.dh* self)
	{
		return 9223372036854775807uL;
	}

	internal unsafe static sbyte* AllocateChars(std.ga* self, ulong _Count)
	{
		void* memory;
		if (_Count >= 4096)
		{
			memory = bfj(_Count);
		}
		else if (_Count != 0)
		{
			memory = @new(_Count);
		}
		else
		{
			memory = null;
		}
		return (sbyte*)memory;
	}

	/// <summary>
	/// Copies one narrow char.
	/// </summary>
	internal unsafe static void AssignChar(sbyte* _Left, sbyte* _Right)
	{
		*_Left = *_Right;
	}

	/// <summary>
	/// Uses memmove rather than a forward copy, so overlapping ranges such as shifting text right
	/// inside one buffer keep their contents. Returns the destination.
	/// </summary>
	internal unsafe static sbyte* MoveChars(sbyte* _First1, sbyte* _First2, ulong _Count)
	{
		memmove(_First1, _First2, _Count);
		return _First1;
	}

	/// <summary>
	/// Copies one 16-bit wide char as a short.
	/// </summary>
	internal unsafe static void AssignWideChar(char* _Left, char* _Right)
	{
		*(short*)_Left = *(short*)_Right;
	}

	internal unsafe static ulong WideAllocMaxSize(std.fy* _Al)
	{
		return 9223372036854775807uL;
	}

	/// <summary>
	/// The narrow allocator reports ulong.MaxValue, while the string itself caps at long.MaxValue
	/// in StringMaxSize.
	/// </summary>
	internal unsafe static ulong AllocMaxSize(std.ga* _Al)
	{
		return ulong.MaxValue;
	}

	/// <summary>
	/// Returns _Left on a tie, the same as MaxOf. For 3 and 3 the result is _Left; for 4 and 2 it
	/// is _Right.
	/// </summary>
	internal unsafe static ulong* MinOf(ulong* _Left, ulong* _Right)
	{
		return (*_Right >= *_Left) ? _Left : _Right;
	}

	internal unsafe static std.fy* ForwardWideAllocator(std.fy* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.ga* ForwardAllocator(std.ga* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Pointer construct helpers copy the 8-byte pointer value, and the destroy helpers have empty
	/// bodies. A raw pointer needs no cleanup.
	/// </summary>
	internal unsafe static void DestroyWidePointer(char** _Obj)
	{
	}

	internal unsafe static void ConstructWidePointer(char** _Obj, char** _Val)
	{
		*(long*)_Obj = *(long*)_Val;
	}

	/// <summary>
	/// Returns the raw pointer unchanged. The other Unfancy* helpers below do the same.
	/// </summary>
	internal unsafe static char* UnfancyWide(char* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static void ConstructWidePointerCopy(char** _Obj, char** _Val)
	{
		*(long*)_Obj = *(long*)_Val;
	}

	internal unsafe static void DestroyCharPointer(sbyte** _Obj)
	{
	}

	internal unsafe static void ConstructCharPointer(sbyte** _Obj, sbyte** _Val)
	{
		*(long*)_Obj = *(long*)_Val;
	}

	internal unsafe static sbyte* UnfancyChar(sbyte* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static void ConstructCharPointerCopy(sbyte** _Obj, sbyte** _Val)
	{
		*(long*)_Obj = *(long*)_Val;
	}

	internal unsafe static std.fr* AddressOfWideStringVal(std.fr* _Val)
	{
		return _Val;
	}

	internal unsafe static std.fr* ForwardWideStringVal(std.fr* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Same bound as AllocateWideChars. Counts above long.MaxValue go to azo, so the result fits.
	/// For example, 7 chars gives 14 bytes.
	/// </summary>
	internal static ulong WideByteCount(ulong _Count)
	{
		if (_Count > 9223372036854775807L)
		{
			azo();
		}
		return _Count * 2;
	}

	internal unsafe static void* AllocateAligned(ulong _Bytes)
	{
		if (_Bytes >= 4096)
		{
			return bfj(_Bytes);
		}
		if (_Bytes != 0)
		{
			return @new(_Bytes);
		}
		return null;
	}

	internal unsafe static std.fs* AddressOfStringVal(std.fs* _Val)
	{
		return _Val;
	}

	internal unsafe static std.fs* ForwardStringVal(std.fs* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Identity for one-byte elements.
	/// </summary>
	internal static ulong ByteCount(ulong _Count)
	{
		return _Count;
	}

	/// <summary>
	/// Range hooks with empty bodies. Bytes need no orphaning or destruction.
	/// </summary>
	internal unsafe static void ByteVectorOrphanRange(std.du* self, byte* _First, byte* _Last)
	{
	}

	internal unsafe static void ByteVectorDestroyRange(std.du* self, byte* _First, byte* _Last)
	{
	}

	/// <summary>
	/// Value-fills _Count bytes at _Dest through bfl. The vector is reinterpreted as its allocator
	/// at offset 0.
	/// </summary>
	internal unsafe static byte* ByteVectorUfill(std.du* self, byte* _Dest, ulong _Count, std._Value_init_tag _Tag)
	{
		return bfl(_Dest, _Count, (std.gz*)self);
	}

	internal unsafe static std.ga* SelectAllocatorOnCopy(std.ga* self)
	{
		return self;
	}

	internal unsafe static std.gz* ByteVectorGetAlloc(std.du* self)
	{
		return (std.gz*)self;
	}

	/// <summary>
	/// Zeroes the first 8 bytes of the buffer union, so it starts out holding no pointer.
	/// </summary>
	internal unsafe static std.fr._Bxty* ConstructWideBuffer(std.fr._Bxty* self)
	{
		*(long*)self = 0L;
		return self;
	}

	/// <summary>
	/// Same zeroing for the narrow string buffer.
	/// </summary>
	internal unsafe static std.fs._Bxty* ConstructStringBuffer(std.fs._Bxty* self)
	{
		*(long*)self = 0L;
		return self;
	}

	/// <summary>
	/// The byte vector's allocator is reached by casting the pair at offset 0.
	/// </summary>
	internal unsafe static std.gz* ByteVectorPairGetFirst(std.hc* self)
	{
		return (std.gz*)self;
	}

	internal unsafe static std.fy* PassWideAllocator(std.fy* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.ga* PassAllocator(std.ga* _Arg)
	{
		return _Arg;
	}

	internal unsafe static char** AddressOfWidePointer(char** _Val)
	{
		return _Val;
	}

	internal unsafe static void* VoidifyWidePointer(char** _It)
	{
		return _It;
	}

	internal unsafe static char** ForwardWidePointer(char** _Arg)
	{
		return _Arg;
	}

	internal unsafe static char** PassWidePointer(char** _Arg)
	{
		return _Arg;
	}

	internal unsafe static sbyte** AddressOfCharPointer(sbyte** _Val)
	{
		return _Val;
	}

	internal unsafe static void* VoidifyCharPointer(sbyte** _It)
	{
		return _It;
	}

	internal unsafe static sbyte** ForwardCharPointer(sbyte** _Arg)
	{
		return _Arg;
	}

	internal unsafe static sbyte** PassCharPointer(sbyte** _Arg)
	{
		return _Arg;
	}

	internal unsafe static void DestroyByteRange(byte* _First, byte* _Last, std.gz* _Al)
	{
	}

	/// <summary>
	/// Empty body, so storage is not released here.
	/// </summary>
	internal unsafe static void DestroyVectorStorage(std.hi* self)
	{
	}

	/// <summary>
	/// Moves the bytes in [_First, _Last) to _Dest through bgd, using the vector as its own
	/// allocator.
	/// </summary>
	internal unsafe static void ByteVectorMoveRange(std.du* self, byte* _First, byte* _Last, byte* _Dest)
	{
		bgd(_First, _Last, _Dest, (std.gz*)self);
	}

	/// <summary>
	/// Byte vector limit is long.MaxValue.
	/// </summary>
	internal unsafe static ulong ByteVectorMaxSize(std.du* self)
	{
		return 9223372036854775807uL;
	}

	internal unsafe static byte* AllocateByteElements(std.gz* self, ulong _Count)
	{
		void* memory;
		if (_Count >= 4096)
		{
			memory = bfj(_Count);
		}
		else if (_Count != 0)
		{
			memory = @new(_Count);
		}
		else
		{
			memory = null;
		}
		return (byte*)memory;
	}

	internal unsafe static std.gz* ByteVectorGetAllocConst(std.du* self)
	{
		return (std.gz*)self;
	}

	/// <summary>
	/// Same as ByteVectorMoveRange. The std.co tag only picks the overload.
	/// </summary>
	internal unsafe static void ByteVectorMoveRangeTagged(std.du* self, byte* _First, byte* _Last, byte* _Dest, std.co _Tag)
	{
		bgd(_First, _Last, _Dest, (std.gz*)self);
	}

	internal unsafe static ulong ByteAllocMaxSize(std.gz* _Al)
	{
		return ulong.MaxValue;
	}

	internal unsafe static std.gz* ByteVectorPairGetFirstConst(std.hc* self)
	{
		return (std.gz*)self;
	}

	internal unsafe static byte* UnfancyByte(byte* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Dereferences the slot and returns the byte pointer stored there.
	/// </summary>
	internal unsafe static byte* ReadBytePointer(byte** _Val)
	{
		return (byte*)(*(long*)_Val);
	}

	internal unsafe static byte* UnwrapByteIterator(byte** _It)
	{
		return (byte*)(*(long*)_It);
	}

	internal unsafe static byte* ForwardByte(byte* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void* VoidifyByte(byte* _It)
	{
		return _It;
	}

	internal unsafe static byte* PassByte(byte* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Copies one byte from _Val into _Ptr, and the allocator is not used.
	/// </summary>
	internal unsafe static void ConstructByte(std.gz* _Al, byte* _Ptr, byte* _Val)
	{
		*_Ptr = *_Val;
	}

	internal unsafe static void* @new(ulong _Size, void* _Where, j.__clr_placement_new_t _Tag)
	{
		return _Where;
	}

	/// <summary>
	/// Entries are 72 bytes apart from the base pointer stored in the first 8 bytes. _Pos 3 gives
	/// base + 216. There is no bound check against the entry count.
	/// </summary>
	internal unsafe static UnmanagedDicomFileWrapper.DirectoryEntry* DirectoryEntriesAt(std.kl* self, ulong _Pos)
	{
		return (UnmanagedDicomFileWrapper.DirectoryEntry*)(_Pos * 72 + (ulong)(*(long*)self));
	}

	/// <summary>
	/// Releases the entry array through bgq.
	/// </summary>
	internal unsafe static void DirectoryEntriesTidy(std.kl* self)
	{
		bgq(self);
	}

	/// <summary>
	/// The entry vector's allocator sits at offset 0.
	/// </summary>
	internal unsafe static std.km* DirectoryEntriesGetAlloc(std.kl* self)
	{
		return (std.km*)self;
	}

	internal unsafe static std.km* DirectoryEntriesPairGetFirst(std.kn* self)
	{
		return (std.km*)self;
	}

	internal unsafe static UnmanagedDicomFileWrapper.DirectoryEntry* UnfancyDirectoryEntry(UnmanagedDicomFileWrapper.DirectoryEntry* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Runs bgy on the entry with a flag of 0 and does not touch the allocator.
	/// </summary>
	internal unsafe static void DestroyDirectoryEntry(std.km* _Al, UnmanagedDicomFileWrapper.DirectoryEntry* _Ptr)
	{
		bgy(_Ptr, 0u);
	}

	internal unsafe static void* @new(ulong _Size, void* _Where, p.__clr_placement_new_t _Tag)
	{
		return _Where;
	}

	/// <summary>
	/// Always reports true for any DcmElement passed in.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsLeaf(DcmElement* self)
	{
		return true;
	}

	/// <summary>
	/// Treats both overlay objects as DcmPolymorphOBOW and assigns through AssignPolymorphOBOW,
	/// then returns self.
	/// </summary>
	internal unsafe static DcmOverlayData* AssignOverlayData(DcmOverlayData* self, DcmOverlayData* obj)
	{
		AssignPolymorphOBOW((DcmPolymorphOBOW*)self, (DcmPolymorphOBOW*)obj);
		return self;
	}

	/// <summary>
	/// Returns a fixed DcmEVR no matter what self holds.
	/// </summary>
	internal unsafe static DcmEVR OverlayDataIdent(DcmOverlayData* self)
	{
		return (DcmEVR)46;
	}

	/// <summary>
	/// The reader's open state is its first byte, and any non-zero value counts as open.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ReaderIsOpen(UnmanagedDicomFileWrapper.UnmanagedDicomFileReader* self)
	{
		return *(byte*)self != 0;
	}

	/// <summary>
	/// Always runs bor on the reader. The 16-byte block is freed only when bit 0 of flags is set,
	/// so flags 1 frees it and flags 0 does not. Self is returned either way, and it must not be
	/// used after a freeing call.
	/// </summary>
	internal unsafe static void* DeleteReader(UnmanagedDicomFileWrapper.UnmanagedDicomFileReader* self, uint flags)
	{
		bor(self);
		if ((flags & 1) != 0)
		{
			@delete(self, 16uL);
		}
		return self;
	}

	/// <summary>
	/// Releases the byte vector through big.
	/// </summary>
	internal unsafe static void DestroyByteVector(std.du* self)
	{
		big(self);
	}

	internal unsafe static sbyte* PassCharPtr(sbyte* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// End-of-file marker: -1.
	/// </summary>
	internal static int EofValue()
	{
		return -1;
	}

	/// <summary>
	/// Maps the EOF value to 0 and passes any other value through. -1 gives 0, and 65 gives 65.
	/// </summary>
	internal unsafe static int NotEof(int* _Meta)
	{
		int value = *_Meta;
		int result;
		if (value == -1)
		{
			result = 0;
		}
		else
		{
			result = value;
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool EqualIntType(int* _Left, int* _Right)
	{
		return *_Left == *_Right;
	}

	/// <summary>
	/// Casts through byte, so negative chars land in 0 to 255 and never collide with EOF. A char of
	/// -1 becomes 255, not -1.
	/// </summary>
	internal unsafe static int ToIntType(sbyte* _Ch)
	{
		return (byte)(*_Ch);
	}

	/// <summary>
	/// Keeps only the low 8 bits. For example, 255 becomes -1 as sbyte.
	/// </summary>
	internal unsafe static sbyte ToCharType(int* _Meta)
	{
		return (sbyte)(*_Meta);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool EqualChars(sbyte* _Left, sbyte* _Right)
	{
		return *_Left == *_Right;
	}

	/// <summary>
	/// Builds flags from bits of _Mode. Bit 1 clear starts at 4, bit 2 clear adds 2, bit 8 adds 8,
	/// and bit 4 adds 16. Mode 1 gives 2, mode 3 gives 0, mode 2 gives 4, and mode 0 gives 6.
	/// </summary>
	internal static int TranslateOpenMode(int _Mode)
	{
		int flags = 0;
		int initial;
		if ((_Mode & 1) != 0)
		{
			initial = flags;
		}
		else
		{
			initial = 4;
		}
		flags = initial;
		if ((_Mode & 2) == 0)
		{
			flags |= 2;
		}
		if ((_Mode & 8) != 0)
		{
			flags |= 8;
		}
		if ((_Mode & 4) != 0)
		{
			flags |= 16;
		}
		return flags;
	}

	/// <summary>
	/// Compares the two stored pointers as unsigned addresses and returns the slot holding the
	/// larger one, or _Left on a tie.
	/// </summary>
	internal unsafe static sbyte** MaxOfPointers(sbyte** _Left, sbyte** _Right)
	{
		return (*(ulong*)_Left >= *(ulong*)_Right) ? _Left : _Right;
	}

	internal unsafe static std.kr* AddressOfKr(std.kr* _Val)
	{
		return _Val;
	}

	internal unsafe static sbyte* AddressOfChar(sbyte* _Val)
	{
		return _Val;
	}

	internal unsafe static std.gz* SelectByteAllocatorOnCopy(std.gz* self)
	{
		return self;
	}

	internal unsafe static std.ga* MoveAllocator(std.ga* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void* @new(ulong _Size, void* _Where, s.__clr_placement_new_t _Tag)
	{
		return _Where;
	}

	/// <summary>
	/// Assignment of an empty type, which changes nothing and returns self.
	/// </summary>
	[SpecialName]
	internal unsafe static std.lk* AssignNil(std.lk* self, std.lk* _Right)
	{
		return self;
	}

	/// <summary>
	/// Runs bts on the writer, then frees its 8 bytes only when bit 0 of flags is set. Those 8
	/// bytes are the one DcmFileFormat pointer field that ConstructWriter fills.
	/// </summary>
	internal unsafe static void* DeleteWriter(UnmanagedDicomFileWrapper.UnmanagedDicomFileWriter* self, uint flags)
	{
		bts(self);
		if ((flags & 1) != 0)
		{
			@delete(self, 8uL);
		}
		return self;
	}

	/// <summary>
	/// Both destroy methods pass the same object to bkj twice, once as its value part and once as
	/// its allocator, since both live at offset 0.
	/// </summary>
	internal unsafe static void DestroyTreeBase(std.ll* self)
	{
		bkj((std.lp*)self, (std.lq*)self);
	}

	/// <summary>
	/// Releases the tag vector through bjs.
	/// </summary>
	internal unsafe static void DestroyTagVector(std.lm* self)
	{
		bjs(self);
	}

	internal unsafe static void DestroyTree(std.ln* self)
	{
		bkj((std.lp*)self, (std.lq*)self);
	}

	internal unsafe static std.lo* TagVectorGetAlloc(std.lm* self)
	{
		return (std.lo*)self;
	}

	internal unsafe static void TagVectorOrphanRange(std.lm* self, UnmanagedDicomFileWrapper.DicomTag* _First, UnmanagedDicomFileWrapper.DicomTag* _Last)
	{
	}

	internal unsafe static std.lp* TreeGetScary(std.ln* self)
	{
		return (std.lp*)self;
	}

	internal unsafe static std.lq* TreeGetAlloc(std.ln* self)
	{
		return (std.lq*)self;
	}

	internal unsafe static std.lo* TagVectorPairGetFirst(std.ls* self)
	{
		return (std.lo*)self;
	}

	internal unsafe static std.lq* TreePairGetFirst(std.lt* self)
	{
		return (std.lq*)self;
	}

	/// <summary>
	/// Stores the node that bko returns into the first 8 bytes as the tree's head. MapEnd later
	/// reads it back as the end iterator.
	/// </summary>
	internal unsafe static void TreeAllocHead(std.ln* self)
	{
		*(long*)self = bko((std.lq*)self);
	}

	internal unsafe static UnmanagedDicomFileWrapper.DicomTag* ForwardTag(UnmanagedDicomFileWrapper.DicomTag* _Arg)
	{
		return _Arg;
	}

	internal unsafe static UnmanagedDicomFileWrapper.DicomTag* PassTag(UnmanagedDicomFileWrapper.DicomTag* _Arg)
	{
		return _Arg;
	}

	internal unsafe static UnmanagedDicomFileWrapper.DicomTag* UnfancyTag(UnmanagedDicomFileWrapper.DicomTag* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Copy-constructs the DicomTag at _Ptr from _Val through bjd. The allocator is not used.
	/// </summary>
	internal unsafe static void ConstructDicomTagCopy(std.lo* _Al, UnmanagedDicomFileWrapper.DicomTag* _Ptr, UnmanagedDicomFileWrapper.DicomTag* _Val)
	{
		bjd(_Ptr, _Val);
	}

	internal unsafe static std.dh* ForwardString(std.dh* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.lp* AddressOfTreeVal(std.lp* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Moves the tag range into uninitialized storage at _Dest through bmi. TagVectorUmoveResult
	/// does the same and returns bmi's result.
	/// </summary>
	internal unsafe static void TagVectorUmove(std.lm* self, UnmanagedDicomFileWrapper.DicomTag* _First, UnmanagedDicomFileWrapper.DicomTag* _Last, UnmanagedDicomFileWrapper.DicomTag* _Dest)
	{
		bmi(_First, _Last, _Dest, (std.lo*)self);
	}

	internal unsafe static UnmanagedDicomFileWrapper.DicomTag* TagVectorUmoveResult(std.lm* self, UnmanagedDicomFileWrapper.DicomTag* _First, UnmanagedDicomFileWrapper.DicomTag* _Last, UnmanagedDicomFileWrapper.DicomTag* _Dest)
	{
		return bmi(_First, _Last, _Dest, (std.lo*)self);
	}

	/// <summary>
	/// Largest count whose size at 64 bytes per tag fits in ulong: 288230376151711743 × 64 = 2^64 −
	/// 64.
	/// </summary>
	internal unsafe static ulong TagVectorMaxSize(std.lm* self)
	{
		return 288230376151711743uL;
	}

	internal unsafe static UnmanagedDicomFileWrapper.DicomTag* AllocateTags(std.lo* self, ulong _Count)
	{
		if (_Count > 288230376151711743L)
		{
			azo();
		}
		ulong byteCount = _Count * 64;
		void* memory;
		if (byteCount >= 4096)
		{
			memory = bfj(byteCount);
		}
		else if (byteCount != 0)
		{
			memory = @new(byteCount);
		}
		else
		{
			memory = null;
		}
		return (UnmanagedDicomFileWrapper.DicomTag*)memory;
	}

	internal unsafe static std.lo* SelectTagAllocatorOnCopy(std.lo* self)
	{
		return self;
	}

	internal unsafe static std.lx* AllocateTreeNodes(std.lq* self, ulong _Count)
	{
		if (_Count > 209622091746699450L)
		{
			azo();
		}
		ulong byteCount = _Count * 88;
		void* memory;
		if (byteCount >= 4096)
		{
			memory = bfj(byteCount);
		}
		else if (byteCount != 0)
		{
			memory = @new(byteCount);
		}
		else
		{
			memory = null;
		}
		return (std.lx*)memory;
	}

	/// <summary>
	/// Releases the held node through blf, with the holder reinterpreted as std.lz.
	/// </summary>
	internal unsafe static void DestroyNodeHolder(std.mb* self)
	{
		blf((std.lz*)self);
	}

	internal unsafe static std.lo* TagVectorGetAllocConst(std.lm* self)
	{
		return (std.lo*)self;
	}

	internal unsafe static void TagVectorUmoveTagged(std.lm* self, UnmanagedDicomFileWrapper.DicomTag* _First, UnmanagedDicomFileWrapper.DicomTag* _Last, UnmanagedDicomFileWrapper.DicomTag* _Dest, std.co _Tag)
	{
		bmi(_First, _Last, _Dest, (std.lo*)self);
	}

	/// <summary>
	/// Same limit as TagVectorMaxSize, so allocator and vector agree.
	/// </summary>
	internal unsafe static ulong TagAllocMaxSize(std.lo* _Al)
	{
		return 288230376151711743uL;
	}

	/// <summary>
	/// Tree and node-allocator limit: 209622091746699450 × 88 stays just under ulong.MaxValue.
	/// </summary>
	internal unsafe static ulong TreeMaxSize(std.ln* self)
	{
		return 209622091746699450uL;
	}

	internal unsafe static std.lo* TagVectorPairGetFirstConst(std.ls* self)
	{
		return (std.lo*)self;
	}

	internal unsafe static std.lq* TreeGetAllocConst(std.ln* self)
	{
		return (std.lq*)self;
	}

	internal unsafe static ulong NodeAllocMaxSize(std.lq* _Al)
	{
		return 209622091746699450uL;
	}

	internal unsafe static std.lq* TreePairGetFirstConst(std.lt* self)
	{
		return (std.lq*)self;
	}

	internal unsafe static void* VoidifyTag(UnmanagedDicomFileWrapper.DicomTag* _It)
	{
		return _It;
	}

	internal unsafe static std.dh* PassString(std.dh* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Stores the address of the key string, not a copy. The string must outlive the tuple.
	/// </summary>
	internal unsafe static std.me* ConstructKeyTuple(std.me* self, std.dh* _Val)
	{
		*(long*)self = (long)_Val;
		return self;
	}

	internal unsafe static std.lk* ConstructNil(std.lk* self)
	{
		return self;
	}

	/// <summary>
	/// Frees exactly one 88-byte node, which matches AllocateTreeNodes with a count of 1.
	/// </summary>
	internal unsafe static void DeallocateTreeNode(std.lq* _Al, std.lx* _Ptr)
	{
		delete(_Ptr, 88uL);
	}

	internal unsafe static std.lr* ForwardTreeCompare(std.lr* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std._Zero_then_variadic_args_t* ForwardZeroThenVariadic(std._Zero_then_variadic_args_t* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Copies the 8-byte node pointer. DestroyNodePointer has nothing to release.
	/// </summary>
	internal unsafe static void ConstructNodePointer(std.lx** _Obj, std.lx** _Val)
	{
		*(long*)_Obj = *(long*)_Val;
	}

	internal unsafe static void DestroyNodePointer(std.lx** _Obj)
	{
	}

	internal unsafe static std.mf* AddressOfMapValue(std.mf* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Replaces the pointer in _Val with the one in _New_val and returns the old value. The read
	/// and the write are two plain steps, not one atomic exchange.
	/// </summary>
	internal unsafe static std.lx* ExchangeNodePointer(std.lx** _Val, void** _New_val)
	{
		long previous = *(long*)_Val;
		*(long*)_Val = *(long*)_New_val;
		return (std.lx*)previous;
	}

	internal unsafe static UnmanagedDicomFileWrapper.DicomTag* UnwrapTagIterator(UnmanagedDicomFileWrapper.DicomTag** _It)
	{
		return (UnmanagedDicomFileWrapper.DicomTag*)(*(long*)_It);
	}

	/// <summary>
	/// Returns the byte size for _Count tags. Counts above the 64-byte limit go to azo first, and 3
	/// tags gives 192.
	/// </summary>
	internal static ulong TagByteCount(ulong _Count)
	{
		if (_Count > 288230376151711743L)
		{
			azo();
		}
		return _Count * 64;
	}

	/// <summary>
	/// Returns the byte size for _Count nodes. Counts above the 88-byte limit go to azo first, and
	/// 2 nodes gives 176.
	/// </summary>
	internal static ulong NodeByteCount(ulong _Count)
	{
		if (_Count > 209622091746699450L)
		{
			azo();
		}
		return _Count * 88;
	}

	/// <summary>
	/// Strict less-than on the two key strings: true only when bjp returns a negative value. The
	/// comparator object self is ignored.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool CompareKeys(std.lr* self, std.dh* _Left, std.dh* _Right)
	{
		return bjp(_Left, _Right) < 0;
	}

	internal unsafe static std.lp* TreeGetScaryConst(std.ln* self)
	{
		return (std.lp*)self;
	}

	internal unsafe static std.lr* TreeGetKeyCompare(std.ln* self)
	{
		return (std.lr*)self;
	}

	internal unsafe static std.lq* SelectNodeAllocatorOnCopy(std.lq* self)
	{
		return self;
	}

	internal unsafe static std.lr* TreePairGetCompare(std.lw* self)
	{
		return (std.lr*)self;
	}

	/// <summary>
	/// The key is the first member of the map value, so the value pointer doubles as the key
	/// pointer.
	/// </summary>
	internal unsafe static std.dh* MapValueKey(std.mf* _Val)
	{
		return (std.dh*)_Val;
	}

	internal unsafe static std.lx** ForwardNodePointer(std.lx** _Arg)
	{
		return _Arg;
	}

	internal unsafe static bool* ForwardBool(bool* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Like ConstructKeyTuple, this holds only the address of the key string.
	/// </summary>
	internal unsafe static std.me* ConstructKeyRefTuple(std.me* self, std.dh* _This_arg)
	{
		*(long*)self = (long)_This_arg;
		return self;
	}

	internal unsafe static std.piecewise_construct_t* ForwardPiecewise(std.piecewise_construct_t* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.me* ForwardKeyTuple(std.me* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.lk* ForwardNil(std.lk* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void ConstructNodePointerCopy(std.lx** _Obj, std.lx** _Val)
	{
		*(long*)_Obj = *(long*)_Val;
	}

	internal unsafe static std.lx** PassNodePointer(std.lx** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Same two-step swap as ExchangeNodePointer, taking a typed source slot.
	/// </summary>
	internal unsafe static std.lx* ExchangeNodePointers(std.lx** _Val, std.lx** _New_val)
	{
		long previous = *(long*)_Val;
		*(long*)_Val = *(long*)_New_val;
		return (std.lx*)previous;
	}

	internal unsafe static std.lx** AddressOfNodePointer(std.lx** _Val)
	{
		return _Val;
	}

	internal unsafe static void* VoidifyNodePointer(std.lx** _It)
	{
		return _It;
	}

	/// <summary>
	/// Same ordering as CompareKeys, without a comparator object.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool LessString(std.dh* _Left, std.dh* _Right)
	{
		return bjp(_Left, _Right) < 0;
	}

	internal unsafe static std.lp* ForwardTreeVal(std.lp* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Stores the key string's address. The _Exact_args_t tag only picks this overload.
	/// </summary>
	internal unsafe static std.me* ConstructKeyTupleExact(std.me* self, std._Exact_args_t _Tag, std.dh* _This_arg)
	{
		*(long*)self = (long)_This_arg;
		return self;
	}

	internal unsafe static void* VoidifyMapValue(std.mf* _It)
	{
		return _It;
	}

	internal unsafe static std.lx** MoveNodePointer(std.lx** _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.lk* ConstructNilExact(std.lk* self, std._Exact_args_t _Tag)
	{
		return self;
	}

	/// <summary>
	/// Stores the pointer to _Arg as the tuple's only field.
	/// </summary>
	internal unsafe static std.mi* ConstructKeyRefTupleVal(std.mi* self, std.dh* _Arg)
	{
		*(long*)self = (long)_Arg;
		return self;
	}

	/// <summary>
	/// Reads back the key-string pointer stored by the ConstructKeyTuple variants.
	/// </summary>
	internal unsafe static std.dh* GetKeyFromTuple(std.me* _Tuple)
	{
		return (std.dh*)(*(long*)_Tuple);
	}

	internal unsafe static std.me* PassKeyTuple(std.me* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void* @new(ulong _Size, void* _Where, m.__clr_placement_new_t _Tag)
	{
		return _Where;
	}

	internal unsafe static void* @new(ulong _Size, void* _Where, o.__clr_placement_new_t _Tag)
	{
		return _Where;
	}

	/// <summary>
	/// Placement delete matching the o overload. It has no body.
	/// </summary>
	internal unsafe static void @delete(void* _Ptr, void* _Where, o.__clr_placement_new_t _Tag)
	{
	}

	internal unsafe static void AdoptIterator(std._Iterator_base0* self, void* _Parent)
	{
	}

	/// <summary>
	/// Picks the entry type from a chain of tests. When recordType equals (E_DirRecType)31 the
	/// result is 0. Otherwise bpk true gives 3, then bpm true gives 1, and anything else gives 2.
	/// </summary>
	internal unsafe static UnmanagedDicomFileWrapper.DirectoryEntryType GetDirectoryEntryType(DcmDirectoryRecord* contentRecord, E_DirRecType recordType)
	{
		return (recordType == (E_DirRecType)31) ? ((UnmanagedDicomFileWrapper.DirectoryEntryType)0) : (bpk(contentRecord) ? ((UnmanagedDicomFileWrapper.DirectoryEntryType)3) : ((UnmanagedDicomFileWrapper.DirectoryEntryType)((!bpm(contentRecord)) ? 2 : 1)));
	}

	internal unsafe static void DirectoryEntriesPushBack(std.kl* self, UnmanagedDicomFileWrapper.DirectoryEntry* _Val)
	{
		// Appends a copy of *_Val to the entry vector through bpr.
		bpr(self, _Val);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool DirIteratorNotEqual(std.mx* self, std.mx* _Right)
	{
		return *(long*)self != *(long*)_Right;
	}

	/// <summary>
	/// Steps 32 bytes, the string size used by AllocateStrings, so each increment moves to the next
	/// string.
	/// </summary>
	internal unsafe static std.mx* DirIteratorIncrement(std.mx* self)
	{
		*(long*)self += 32L;
		return self;
	}

	/// <summary>
	/// Returns the current string pointer that the iterator holds.
	/// </summary>
	internal unsafe static std.dh* DirIteratorDeref(std.mx* self)
	{
		return (std.dh*)(*(long*)self);
	}

	/// <summary>
	/// Writes the vector's first-element pointer into _Result and returns it.
	/// </summary>
	internal unsafe static std.my* StringVectorBegin(std.mw* self, std.my* _Result)
	{
		*(long*)_Result = *(long*)self;
		return _Result;
	}

	internal unsafe static void StringVectorTidy(std.mw* self)
	{
		// Releases the string vector through bqn.
		bqn(self);
	}

	internal unsafe static std.mz* SelectStringAllocatorOnCopy(std.mz* self)
	{
		return self;
	}

	internal unsafe static std.my* ConstructStringVectorIterator(std.my* self, std.dh* _Parg, std._Container_base0* _Pvector)
	{
		*(long*)self = (long)_Parg;
		return self;
	}

	/// <summary>
	/// Calls bqn only when the stored pointer is non-zero. A zero pointer leaves nothing to
	/// release.
	/// </summary>
	internal unsafe static void DestroyStringVectorGuard(std.na* self)
	{
		ulong target = (ulong)(*(long*)self);
		if (target != 0)
		{
			bqn(target);
		}
	}

	internal unsafe static void DirectoryEntriesOrphanRange(std.kl* self, UnmanagedDicomFileWrapper.DirectoryEntry* _First, UnmanagedDicomFileWrapper.DirectoryEntry* _Last)
	{
	}

	/// <summary>
	/// Returns the pointer stored at offset 0 of the pair.
	/// </summary>
	internal unsafe static std.dh* StringVectorFirst(std.mu* self)
	{
		return (std.dh*)(*(long*)self);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool DirIteratorEqual(std.mx* self, std.mx* _Right)
	{
		return *(long*)self == *(long*)_Right;
	}

	/// <summary>
	/// The directory iterator holds only the element pointer. _Pvector is ignored.
	/// </summary>
	internal unsafe static std.mx* ConstructDirIterator(std.mx* self, std.dh* _Parg, std._Container_base0* _Pvector)
	{
		*(long*)self = (long)_Parg;
		return self;
	}

	internal unsafe static std.mz* StringVectorGetAlloc(std.mw* self)
	{
		return (std.mz*)self;
	}

	internal unsafe static std.mz* StringVectorGetAllocConst(std.mw* self)
	{
		return (std.mz*)self;
	}

	internal unsafe static std.mz* CopyStringAllocator(std.mz* self, std.mz* _Al)
	{
		return self;
	}

	internal unsafe static void DirIteratorCompat(std.mx* self, std.mx* _Right)
	{
	}

	internal unsafe static std.mz* StringVectorPairGetFirst(std.nc* self)
	{
		return (std.mz*)self;
	}

	internal unsafe static std.mz* StringVectorPairGetFirstConst(std.nc* self)
	{
		return (std.mz*)self;
	}

	internal unsafe static std.dh* AllocateStrings(std.mz* self, ulong _Count)
	{
		if (_Count > 576460752303423487L)
		{
			azo();
		}
		ulong byteCount = _Count * 32;
		void* memory;
		if (byteCount >= 4096)
		{
			memory = bfj(byteCount);
		}
		else if (byteCount != 0)
		{
			memory = @new(byteCount);
		}
		else
		{
			memory = null;
		}
		return (std.dh*)memory;
	}

	internal unsafe static UnmanagedDicomFileWrapper.DirectoryEntry* ForwardDirectoryEntry(UnmanagedDicomFileWrapper.DirectoryEntry* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void ConstructDirectoryEntry(std.km* _Al, UnmanagedDicomFileWrapper.DirectoryEntry* _Ptr, UnmanagedDicomFileWrapper.DirectoryEntry* _Val)
	{
		// Copy-constructs the entry at _Ptr from _Val through bpp.
		bpp(_Ptr, _Val);
	}

	internal unsafe static std.km* ForwardDirectoryAllocator(std.km* _Arg)
	{
		return _Arg;
	}

	internal unsafe static UnmanagedDicomFileWrapper.DirectoryEntry* ExchangeDirectoryEntryPointer(UnmanagedDicomFileWrapper.DirectoryEntry** _Val, void** _New_val)
	{
		long previous = *(long*)_Val;
		*(long*)_Val = *(long*)_New_val;
		return (UnmanagedDicomFileWrapper.DirectoryEntry*)previous;
	}

	internal unsafe static std.nd* AddressOfNd(std.nd* _Val)
	{
		return _Val;
	}

	internal unsafe static std.mz* ForwardStringAllocator(std.mz* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.dh* ExchangeStringPointer(std.dh** _Val, void** _New_val)
	{
		long previous = *(long*)_Val;
		*(long*)_Val = *(long*)_New_val;
		return (std.dh*)previous;
	}

	/// <summary>
	/// Moves strings into uninitialized storage through bsl and returns the end of the destination
	/// range.
	/// </summary>
	internal unsafe static std.dh* StringVectorUmove(std.mw* self, std.dh* _First, std.dh* _Last, std.dh* _Dest)
	{
		return bsl(_First, _Last, _Dest, (std.mz*)self);
	}

	internal static ulong StringByteCount(ulong _Count)
	{
		if (_Count > 576460752303423487L)
		{
			azo();
		}
		return _Count * 32;
	}

	/// <summary>
	/// Moves entries through bss. The Result and Tagged variants below call the same bss.
	/// </summary>
	internal unsafe static void DirectoryEntriesUmove(std.kl* self, UnmanagedDicomFileWrapper.DirectoryEntry* _First, UnmanagedDicomFileWrapper.DirectoryEntry* _Last, UnmanagedDicomFileWrapper.DirectoryEntry* _Dest)
	{
		bss(_First, _Last, _Dest, (std.km*)self);
	}

	internal unsafe static UnmanagedDicomFileWrapper.DirectoryEntry* DirectoryEntriesUmoveResult(std.kl* self, UnmanagedDicomFileWrapper.DirectoryEntry* _First, UnmanagedDicomFileWrapper.DirectoryEntry* _Last, UnmanagedDicomFileWrapper.DirectoryEntry* _Dest)
	{
		return bss(_First, _Last, _Dest, (std.km*)self);
	}

	/// <summary>
	/// Largest entry count whose size at 72 bytes fits in ulong: 256204778801521550 × 72 is 15
	/// below ulong.MaxValue.
	/// </summary>
	internal unsafe static ulong DirectoryEntriesMaxSize(std.kl* self)
	{
		return 256204778801521550uL;
	}

	internal unsafe static UnmanagedDicomFileWrapper.DirectoryEntry* AllocateDirectoryEntries(std.km* self, ulong _Count)
	{
		if (_Count > 256204778801521550L)
		{
			azo();
		}
		ulong byteCount = _Count * 72;
		void* memory;
		if (byteCount >= 4096)
		{
			memory = bfj(byteCount);
		}
		else if (byteCount != 0)
		{
			memory = @new(byteCount);
		}
		else
		{
			memory = null;
		}
		return (UnmanagedDicomFileWrapper.DirectoryEntry*)memory;
	}

	internal unsafe static std.km* SelectDirectoryAllocatorOnCopy(std.km* self)
	{
		return self;
	}

	/// <summary>
	/// Requests above StringVectorMaxSize go to bsd before bqo is asked to grow the vector to
	/// _Newcapacity.
	/// </summary>
	internal unsafe static void StringVectorReserve(std.mw* self, ulong _Newcapacity)
	{
		if (_Newcapacity > 576460752303423487L)
		{
			bsd();
		}
		bqo(self, _Newcapacity);
	}

	internal unsafe static std.km* DirectoryEntriesGetAllocConst(std.kl* self)
	{
		return (std.km*)self;
	}

	internal unsafe static void DirectoryEntriesUmoveTagged(std.kl* self, UnmanagedDicomFileWrapper.DirectoryEntry* _First, UnmanagedDicomFileWrapper.DirectoryEntry* _Last, UnmanagedDicomFileWrapper.DirectoryEntry* _Dest, std.co _Tag)
	{
		bss(_First, _Last, _Dest, (std.km*)self);
	}

	internal unsafe static ulong DirectoryAllocMaxSize(std.km* _Al)
	{
		return 256204778801521550uL;
	}

	internal unsafe static ulong StringVectorMaxSize(std.mw* self)
	{
		return 576460752303423487uL;
	}

	internal unsafe static std.km* DirectoryEntriesPairGetFirstConst(std.kn* self)
	{
		return (std.km*)self;
	}

	internal unsafe static ulong StringAllocMaxSize(std.mz* _Al)
	{
		return 576460752303423487uL;
	}

	internal unsafe static void* VoidifyDirectoryEntry(UnmanagedDicomFileWrapper.DirectoryEntry* _It)
	{
		return _It;
	}

	internal unsafe static std.km* PassDirectoryAllocator(std.km* _Arg)
	{
		return _Arg;
	}

	internal unsafe static UnmanagedDicomFileWrapper.DirectoryEntry** ForwardDirectoryEntryPointer(UnmanagedDicomFileWrapper.DirectoryEntry** _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.mz* PassStringAllocator(std.mz* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.dh** ForwardStringPointer(std.dh** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Dereferences the iterator slot to get the raw string pointer.
	/// </summary>
	internal unsafe static std.dh* UnwrapStringIterator(std.dh** _It)
	{
		return (std.dh*)(*(long*)_It);
	}

	internal unsafe static std.mz* MoveStringAllocator(std.mz* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Uninitialized move of strings through btd. It returns btd's result.
	/// </summary>
	internal unsafe static std.dh* StringVectorUninitializedMove(std.mw* self, std.dh* _First, std.dh* _Last, std.dh* _Dest)
	{
		return btd(_First, _Last, _Dest, (std.mz*)self);
	}

	internal unsafe static std.dh* UnfancyString(std.dh* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static UnmanagedDicomFileWrapper.DirectoryEntry* UnwrapDirectoryEntryIterator(UnmanagedDicomFileWrapper.DirectoryEntry** _It)
	{
		return (UnmanagedDicomFileWrapper.DirectoryEntry*)(*(long*)_It);
	}

	/// <summary>
	/// Returns the byte size for _Count entries. Counts above the 72-byte limit go to azo first,
	/// and 4 entries gives 288.
	/// </summary>
	internal static ulong DirectoryEntryByteCount(ulong _Count)
	{
		if (_Count > 256204778801521550L)
		{
			azo();
		}
		return _Count * 72;
	}

	internal unsafe static std.dh* ReadStringPointer(std.dh** _It)
	{
		return (std.dh*)(*(long*)_It);
	}

	internal unsafe static UnmanagedDicomFileWrapper.DirectoryEntry* PassDirectoryEntry(UnmanagedDicomFileWrapper.DirectoryEntry* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.dh* ForwardStringArg(std.dh* _Arg)
	{
		return _Arg;
	}

	internal unsafe static UnmanagedDicomFileWrapper.DirectoryEntry* MoveDirectoryEntry(UnmanagedDicomFileWrapper.DirectoryEntry* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void ConstructDirectoryEntryMove(std.km* _Al, UnmanagedDicomFileWrapper.DirectoryEntry* _Ptr, UnmanagedDicomFileWrapper.DirectoryEntry* _Val)
	{
		// Move-constructs the entry at _Ptr from _Val through csd.
		csd(_Ptr, _Val);
	}

	internal unsafe static void* VoidifyString(std.dh* _It)
	{
		return _It;
	}

	internal unsafe static std.dh* MoveString(std.dh* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void* @new(ulong _Size, void* _Where, r.__clr_placement_new_t _Tag)
	{
		return _Where;
	}

	internal unsafe static void @delete(void* _Ptr, void* _Where, r.__clr_placement_new_t _Tag)
	{
	}

	/// <summary>
	/// AddDict runs before anything else. The 184-byte DcmFileFormat is then built in place. If
	/// ConstructFileFormat throws, constructed stays false and finally frees the block. A null
	/// block leaves result null. The pointer, or null, becomes the writer's only 8-byte field.
	/// </summary>
	internal unsafe static UnmanagedDicomFileWrapper.UnmanagedDicomFileWriter* ConstructWriter(UnmanagedDicomFileWrapper.UnmanagedDicomFileWriter* self)
	{
		AddDict();
		DcmFileFormat* memory = (DcmFileFormat*)@new(184uL);
		bool constructed = false;
		DcmFileFormat* result;
		try
		{
			if (memory != null)
			{
				result = ConstructFileFormat(memory);
				constructed = true;
			}
			else
			{
				result = null;
				constructed = true;
			}
		}
		finally
		{
			if (!constructed)
			{
				@delete(memory, 184uL);
			}
		}
		*(long*)self = (long)result;
		return self;
	}

	/// <summary>
	/// Passes the writer's stored DcmFileFormat pointer value and the output byte vector to
	/// BufferedOutput, and returns its ulong result.
	/// </summary>
	internal unsafe static ulong WriterWriteToBuffer(UnmanagedDicomFileWrapper.UnmanagedDicomFileWriter* self, std.du* buffer)
	{
		return BufferedOutput(buffer, *(long*)self);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool MapIteratorNotEqual(std.ni* self, std.ni* _Right)
	{
		return *(long*)self != *(long*)_Right;
	}

	internal unsafe static std.ni* MapIteratorIncrement(std.ni* self)
	{
		// Advances to the next tree node through buq.
		buq((std.nl*)self);
		return self;
	}

	internal unsafe static std.mf* MapIteratorDeref(std.ni* self)
	{
		// The map value sits 32 bytes into a tree node, so dereferencing adds 32 to the node
		// address.
		return (std.mf*)(*(long*)self + 32L);
	}

	internal unsafe static std.ni* MapEnd(std.ln* self, std.ni* _Result)
	{
		*(long*)_Result = *(long*)self;
		return _Result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TagIteratorNotEqual(std.nj* self, std.nj* _Right)
	{
		return *(long*)self != *(long*)_Right;
	}

	/// <summary>
	/// Steps 64 bytes, one DicomTag, matching AllocateTags.
	/// </summary>
	internal unsafe static std.nj* TagIteratorIncrement(std.nj* self)
	{
		*(long*)self += 64L;
		return self;
	}

	internal unsafe static UnmanagedDicomFileWrapper.DicomTag* TagIteratorDeref(std.nj* self)
	{
		return (UnmanagedDicomFileWrapper.DicomTag*)(*(long*)self);
	}

	internal unsafe static std.nj* TagVectorBegin(std.lm* self, std.nj* _Result)
	{
		*(long*)_Result = *(long*)self;
		return _Result;
	}

	internal unsafe static std.ni* ConstructMapIterator(std.ni* self, std.lx* _Pnode, std.lp* _Plist)
	{
		*(long*)self = (long)_Pnode;
		return self;
	}

	internal unsafe static std.mf* ForwardMapValue(std.mf* _Val)
	{
		return _Val;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool MapIteratorEqual(std.ni* self, std.ni* _Right)
	{
		return *(long*)self == *(long*)_Right;
	}

	internal unsafe static std.mf* MapIteratorDerefConst(std.ni* self)
	{
		return (std.mf*)(*(long*)self + 32L);
	}

	internal unsafe static std.nl* ConstructMapIteratorBase(std.nl* self, std.lx* _Pnode, std.lp* _Plist)
	{
		*(long*)self = (long)_Pnode;
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TagIteratorEqual(std.nj* self, std.nj* _Right)
	{
		return *(long*)self == *(long*)_Right;
	}

	/// <summary>
	/// Holds only _Parg. The vector argument is ignored.
	/// </summary>
	internal unsafe static std.nj* ConstructTagIterator(std.nj* self, UnmanagedDicomFileWrapper.DicomTag* _Parg, std._Container_base0* _Pvector)
	{
		*(long*)self = (long)_Parg;
		return self;
	}

	internal unsafe static void TagIteratorCompat(std.nj* self, std.nj* _Right)
	{
	}

	internal unsafe static std.ma* AddressOfMa(std.ma* _Val)
	{
		return _Val;
	}

	internal unsafe static std.mf* PassMapValue(std.mf* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Widens the int count to ulong and forwards to the ulong overload. A negative count turns
	/// into a very large ulong after the cast.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	internal unsafe static void __ehvec_dtor(void* ptr, ulong size, int count, delegate*<void*,void> destructor)
	{
		__ehvec_dtor(ptr, size, (ulong)count, destructor);
	}

	/// <summary>
	/// Used when cleanup fails after a load failure. The first exception and the cleanup exception
	/// are both attached.
	/// </summary>
	internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
	{
		throw new b.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	/// <summary>
	/// Wraps a load failure in b.ModuleLoadException, with or without an inner exception.
	/// </summary>
	internal static void ThrowModuleLoadException(string errorMessage)
	{
		throw new b.ModuleLoadException(errorMessage);
	}

	internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
	{
		throw new b.ModuleLoadException(errorMessage, innerException);
	}

	/// <summary>
	/// Adds handler to the module uninitializer's handler list. InitializeUninitializer passes
	/// DomainUnload.
	/// </summary>
	internal static void RegisterModuleUninitializer(EventHandler handler)
	{
		b.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	/// <summary>
	/// Returns false when __scrt_native_dllmain_reason is 0 or 1 and true for any larger value.
	/// Reason 2 gives true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool __scrt_is_safe_for_managed_code()
	{
		uint reason = __scrt_native_dllmain_reason;
		if (reason <= 1u)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Calls GC.KeepAlive on a boxed constant and returns 0 whatever the cookie is.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static int KeepAliveCallback(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// True when bvg() holds and avs is false, or when bvh() holds, avy is false and the native
	/// startup state is still uninitialized.
	/// </summary>
	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsInitialization()
	{
		return (byte)((bvg() && !avs) || (bvh() && !avy && __scrt_current_native_startup_state == __scrt_native_startup_state.__scrt_uninitialized) ? 1u : 0u) != 0;
	}

	/// <summary>
	/// Reports the avp flag as it stands.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInitialized()
	{
		return avp;
	}

	/// <summary>
	/// Each Reset* method returns one state field to zero, false or (b.Progress)0.
	/// </summary>
	internal static void ResetInitialized()
	{
		s_initialized = 0;
	}

	internal static void ResetUninitialized()
	{
		s_uninitialized = 0;
	}

	internal static void ResetIsDefaultDomain()
	{
		s_isDefaultDomain = false;
	}

	internal static void ResetInitializedPerProcess()
	{
		s_initializedPerProcess = (b.Progress)0;
	}

	internal static void ResetInitializedVtables()
	{
		s_initializedVtables = (b.Progress)0;
	}

	internal static void ResetInitializedPerAppDomain()
	{
		s_initializedPerAppDomain = (b.Progress)0;
	}

	internal static void ResetInitializedNative()
	{
		s_initializedNative = (b.Progress)0;
	}

	/// <summary>
	/// The message is stored before bvk runs, so GetMessage on this handle names this step if bvk
	/// throws.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static void InitializeDefaultAppDomain(b.LanguageSupport* self)
	{
		SetMessage((nx*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		bvk();
	}

	/// <summary>
	/// Sets the failure text first, then registers DomainUnload so that unloading runs the teardown
	/// path.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void InitializeUninitializer(b.LanguageSupport* self)
	{
		SetMessage((nx*)self, "The C++ module failed to load during registration for the unload events.\n");
		RegisterModuleUninitializer(DomainUnload);
	}

	[SecurityCritical]
	internal static void UninitializeAppDomain()
	{
		// Runs the per-domain exit callbacks through _app_exit_callback.
		_app_exit_callback();
	}

	/// <summary>
	/// Runs the process exit callbacks and clears avs. Only when avv is set does it also call
	/// _cexit, mark the native startup state uninitialized and clear avv. It then clears avy and
	/// returns 0.
	/// </summary>
	[SecurityCritical]
	internal unsafe static int UninitializeDefaultDomain(void* cookie)
	{
		_exit_callback();
		avs = false;
		if (avv)
		{
			_cexit();
			__scrt_current_native_startup_state = __scrt_native_startup_state.__scrt_uninitialized;
			avv = false;
		}
		avy = false;
		return 0;
	}

	/// <summary>
	/// Only the first caller, and only after s_initialized is set, gets through.
	/// Interlocked.Exchange returns 0 just once. Each pass decrements avt, and bwb runs only for
	/// the last one. Starting from avt 2, a first unload leaves 1 without bwb, and a second reaches
	/// 0 and calls bwb.
	/// </summary>
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[PrePrepareMethod]
	internal static void DomainUnload(object source, EventArgs arguments)
	{
		if (s_initialized != 0 && Interlocked.Exchange(ref s_uninitialized, 1) == 0)
		{
			bool lastReference = Interlocked.Decrement(ref avt) == 0;
			UninitializeAppDomain();
			if (lastReference)
			{
				bwb();
			}
		}
	}

	/// <summary>
	/// Undoes the reference taken by Initialize, using the same decrement-then-bwb sequence as
	/// DomainUnload. If any step throws, both exceptions are rethrown together as a nested
	/// module-load exception.
	/// </summary>
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal unsafe static void Cleanup(b.LanguageSupport* self, Exception innerException)
	{
		try
		{
			bool lastReference = Interlocked.Decrement(ref avt) == 0;
			UninitializeAppDomain();
			if (lastReference)
			{
				bwb();
			}
		}
		catch (Exception ex)
		{
			ThrowNestedModuleLoadException(innerException, ex);
		}
	}

	/// <summary>
	/// Allocates the message GCHandle into the first 8 bytes. This has to happen before SetMessage
	/// or GetMessage, which cast that field back to a handle.
	/// </summary>
	[SecurityCritical]
	internal unsafe static b.LanguageSupport* ConstructLanguageSupport(b.LanguageSupport* self)
	{
		AllocHandle((nx*)self);
		return self;
	}

	[SecurityCritical]
	internal unsafe static void DestroyLanguageSupport(b.LanguageSupport* self)
	{
		FreeHandle((nx*)self);
	}

	/// <summary>
	/// The increment of avt and the setting of referenceTaken happen inside a constrained finally
	/// block, which a thread abort cannot split. If bvy throws, Cleanup runs only when the
	/// reference was actually taken. Then the current message is thrown, unless Cleanup has already
	/// thrown a nested exception.
	/// </summary>
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal unsafe static void Initialize(b.LanguageSupport* self)
	{
		bool referenceTaken = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetMessage((nx*)self, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref avt);
				referenceTaken = true;
			}
			bvy(self);
		}
		catch (Exception ex)
		{
			if (referenceTaken)
			{
				Cleanup(self, ex);
			}
			ThrowModuleLoadException(GetMessage((nx*)self), ex);
		}
	}

	/// <summary>
	/// Turns the stored value back into a GCHandle and returns its target as a string. The target
	/// is the last text set by SetMessage, or null right after AllocHandle.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static string GetMessage(nx* self)
	{
		IntPtr handlePointer = new IntPtr(*(long*)self);
		GCHandle handle = (GCHandle)handlePointer;
		return (string)handle.Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static nx* SetMessage(nx* self, string message)
	{
		IntPtr handlePointer = new IntPtr(*(long*)self);
		GCHandle handle = (GCHandle)handlePointer;
		handle.Target = message;
		return self;
	}

	/// <summary>
	/// Frees the handle and zeroes the field, so a later read sees 0 instead of the released handle
	/// value.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void FreeHandle(nx* self)
	{
		IntPtr handlePointer = new IntPtr(*(long*)self);
		GCHandle handle = (GCHandle)handlePointer;
		handle.Free();
		*(long*)self = 0L;
	}

	/// <summary>
	/// Allocates a normal GCHandle with a null target and stores its raw value in the first 8
	/// bytes.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static nx* AllocHandle(nx* self)
	{
		IntPtr handlePointer = (IntPtr)GCHandle.Alloc(null);
		*(long*)self = (long)handlePointer.ToPointer();
		return self;
	}

	/// <summary>
	/// Returns a boxed GCHandle rebuilt from s_lockHandle, or null when no handle value is stored.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static ValueType GetLockHandle()
	{
		if (s_lockHandle != null)
		{
			IntPtr handlePointer = new IntPtr(s_lockHandle);
			return (ValueType)(object)GCHandle.FromIntPtr(handlePointer);
		}
		return null;
	}

	/// <summary>
	/// Clears s_lockHandle before handing value to bwn.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void SetLockObject(object value)
	{
		s_lockHandle = null;
		bwn(value);
	}

	/// <summary>
	/// The lock counts as initialized exactly when bwo() returns a non-null object.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsLockInitialized()
	{
		int result;
		if (bwo() != null)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return (byte)result != 0;
	}

	/// <summary>
	/// The first caller finds no lock, installs a new object and restarts the count at 0, so the
	/// count then becomes 1. Later callers only increment: a second call gives 2.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void AddLockRef()
	{
		if (!IsLockInitialized())
		{
			SetLockObject(new object());
			s_lockRefCount = 0;
		}
		s_lockRefCount++;
	}

	/// <summary>
	/// Calls bwp when the count reaches 0. Going from 1 to 0 calls it, and going from 2 to 1 does
	/// not.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void RemoveLockRef()
	{
		s_lockRefCount--;
		if (s_lockRefCount == 0)
		{
			bwp();
		}
	}

	/// <summary>
	/// Needs an initialized lock: Monitor.Enter throws ArgumentNullException if bwo() returns null.
	/// Pair each call with ReleaseLock.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void AcquireLock()
	{
		Monitor.Enter(bwo());
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void ReleaseLock()
	{
		Monitor.Exit(bwo());
	}

	/// <summary>
	/// Enters the monitor only when the lock exists and reports whether it did.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryAcquireLock()
	{
		bool result = false;
		if (IsLockInitialized())
		{
			AcquireLock();
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Leaves the monitor only when the lock exists. The caller must already hold it.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryReleaseLock()
	{
		bool result = false;
		if (IsLockInitialized())
		{
			ReleaseLock();
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Adds a reference, then reports whether a lock object now exists.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool InitializeLock()
	{
		AddLockRef();
		return IsLockInitialized();
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void UninitializeLock()
	{
		RemoveLockRef();
	}

	/// <summary>
	/// Only when the lock is ready does it allocate 256 bytes, keep the encoded base in axs, set
	/// axw to the same value for an empty list, set axt to 32 slots and return 1. Otherwise it
	/// returns 0 and allocates nothing.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		bool expected = true;
		int result = 0;
		if (InitializeLock() == expected)
		{
			IntPtr memory = Marshal.AllocHGlobal(256);
			axs = (delegate*<void>*)EncodePointer(memory.ToPointer());
			axw = axs;
			axt = 32uL;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Builds the per-domain list the same way, but returns 1 even when the lock was not ready and
	/// nothing was allocated.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		bool expected = true;
		if (InitializeLock() == expected)
		{
			IntPtr memory = Marshal.AllocHGlobal(256);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(memory.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32uL;
		}
		return 1;
	}

	/// <summary>
	/// Gets the module of the type b.ThisModule.
	/// </summary>
	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(b.ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// The incoming pointer value is cast to int and used as a method token in this module. That
	/// token is resolved to a method handle, and the returned function pointer is the method's
	/// native entry.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = GetThisModuleHandle();
		RuntimeMethodHandle methodHandle = moduleHandle.ResolveMethodHandle((int)(nint)methodToken);
		IntPtr functionPointer = methodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}
}
