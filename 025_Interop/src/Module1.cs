/*
 * Connects managed code to a native library through raw pointer signatures, and wraps a few of
 * those entry points in helpers that copy .NET collections into native spans, convert colors and
 * status codes, do checked arithmetic and release native blocks according to flag bits. Managed
 * objects reach native code through 64-bit slots that each hold a GCHandle. A slot must be filled
 * by an Alloc helper, read or changed through its Get and Set helpers, and emptied once by its
 * Free helper. Module load and unload share static counters and flags: LoadModuleOrThrow
 * increments cdp and keeps an error message in a handle slot, while OnAppDomainUnload and the
 * failure path decrement cdp, run the app exit callback and call dbe when the count reaches zero.
 * Each exit table starts as a 256-byte unmanaged block with room for 32 entries, and its address
 * is stored in encoded form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

using CrtImplementationDetails;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.Interop;
using Pelvira.Text;
using Pelvira.Text.Embedding;

internal partial class Module1
{
	/// <summary>
	/// Run-once latch for OnAppDomainUnload: Interlocked.Exchange sets it to 1, and only the caller
	/// that saw 0 runs the exit steps, so repeated or concurrent unload events act once.
	/// ResetExitCallbackFlag clears it. FixedAddressValueType on this static and the ones after it
	/// keeps each field's address fixed for the field's lifetime, so native code can hold pointers
	/// to them.
	/// </summary>
	[FixedAddressValueType]
	internal static int ExitCallbackFlag;

	/// <summary>
	/// In this class the four Progress fields are written only by the Reset methods near the end,
	/// and each of those sets Progress.NotStarted.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress StartupProgress;

	[FixedAddressValueType]
	internal static Progress UnloadProgress;

	/// <summary>
	/// OnAppDomainUnload skips all its work while this is 0, and ResetUnloadRegistrations sets it
	/// back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int UnloadRegistrations;

	/// <summary>
	/// ResetIsInitialized is the only writer of this flag in this class, and it sets false.
	/// </summary>
	[FixedAddressValueType]
	internal static bool IsInitialized;

	[FixedAddressValueType]
	internal static Progress ShutdownProgress;

	[FixedAddressValueType]
	internal static Progress LoadProgress;

	/// <summary>
	/// End of the app-domain exit table. _initatexit_app_domain sets it equal to the begin pointer,
	/// which marks the table as holding no entries yet.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Raw GCHandle value read by GetManagedValue, where null means no handle. SetManagedValue sets
	/// it to null before passing the new value to dbr.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void* ManagedValueHandle;

	/// <summary>
	/// Nesting count shared by EnsureManagedValue and DecrementLockDepth. Each Ensure adds one,
	/// each Decrement subtracts one, and dbt runs when the count comes back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int LockDepth;

	/// <summary>
	/// Capacity of the app-domain exit table in entries. It is 32 because the 256-byte block
	/// divided by 8 bytes per function pointer gives 32 slots.
	/// </summary>
	[FixedAddressValueType]
	internal static ulong __exit_list_size_app_domain;

	/// <summary>
	/// Start of the app-domain exit table. It holds the value returned by EncodePointer, so it must
	/// go through DecodePointer before it is dereferenced.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// Reverses EncodePointer. The exit-table pointers set by _initatexit_m and
    /// _initatexit_app_domain hold encoded values and need this call before use.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* DecodePointer(void* _Ptr);

    /// <summary>
    /// Returns an encoded form of the pointer that DecodePointer turns back into the original
    /// address. It is used when storing the start of each newly allocated exit table.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* EncodePointer(void* _Ptr);

    /// <summary>
    /// Declarations marked Unmanaged have native bodies and pass raw pointers, so the pointed-to
    /// data is not marshalled. A MarshalAs U1 return means the native function returns a single
    /// byte, which is read as true when nonzero.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static extern bool dcf(en* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern IMcTextStyle* dcg(en* p0, en* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern IMcTextStyle* dch(en* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern IMcTextStyle** dci(en* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern IMcTextStyle* dcj(en* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dck(en* p0);

    /// <summary>
    /// dcl is overloaded on argument count: one form takes two en pointers, the other a single one.
    /// The compiler picks the native routine from the call's arity.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern en* dcl(en* p0, en* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern en* dcl(en* p0);

    /// <summary>
    /// Several declarations come in pairs over the same span type. One member takes the span and an
    /// index and returns a typed pointer (dcm, dco, deo, deq, des, dfh, dem, dgz, dgb, fhe, fhf,
    /// fhg, fhh, fhi, fhm). The other takes only the span and returns an int (dcn, dda, den, dep,
    /// der, dff, dgf, dha, dhg).
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern long* dcm(OpaqueSpanW* p0, int p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int dcn(OpaqueSpanW* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern mcsWorkID* dco(OpaqueSpanAg* p0, int p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dcp(OpaqueSpanAd* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int dcq(OpaqueSpanAd* p0, mcsBoundBlock* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static extern bool dcr(char* p0, sbyte* p1, int p2);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dcs(void* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern mcsWorkID* dct(mcsWorkID* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dcu(void* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dcv(void* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dcw(IMcObject* p0);

    /// <summary>
    /// SetLastError = true makes the runtime save the thread's last Win32 error as soon as the call
    /// returns. Marshal.GetLastWin32Error can then read it even if other runtime work runs in
    /// between.
    /// </summary>
    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern IMcObject* dcx(IMcObject* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void* dcy(ulong p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern mcsWorkID* dcz(mcsWorkID* p0, mcsWorkID* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int dda(OpaqueSpanAg* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void ddb(mcsBoundBlock* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern mcsBoundBlock* ddc(mcsText* p0, mcsBoundBlock* p1, [MarshalAs(UnmanagedType.U1)] bool p2);

    /// <summary>
    /// ddd through ddj each take an mcsText pointer and one value (a point, a vector, three
    /// doubles, then the two alignment enums) and return nothing. ddn and ddr through ddz take only
    /// the mcsText pointer and return a value or pointer of those same kinds.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void ddd(mcsText* p0, McGePoint3d* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dde(mcsText* p0, McGeVector3d* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void ddf(mcsText* p0, double p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void ddg(mcsText* p0, double p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void ddh(mcsText* p0, double p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void ddi(mcsText* p0, McsHorizTextAlignEnum p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void ddj(mcsText* p0, McsVertTextAlignEnum p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern mcsText* ddk(McsEntityGeometry* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void ddl(McsEntityGeometry* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void ddm(mcsText* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McGePoint3d* ddn(mcsText* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McGePoint3d* ddo(McGePoint3d* p0, double p1, double p2, double p3);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern mcsText* ddp(mcsText* p0, char* p1, McGePoint3d* p2, McGeVector3d* p3, char* p4, double p5, double p6, double p7);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsEntityGeometry* ddq(McsEntityGeometry* p0, mcsText* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern double* ddr(mcsText* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static extern bool FLE(double p0, double p1, double p2);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static extern bool dds(mcsText* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern double* ddt(mcsText* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern double* ddu(mcsText* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsVertTextAlignEnum ddv(mcsText* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsHorizTextAlignEnum ddw(mcsText* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern double* ddx(mcsText* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern double* ddy(mcsText* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McGeVector3d* ddz(mcsText* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McGeVector3d* dea(McGeVector3d* p0, McGeVector3d* p1, McGeTol* p2);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void _LogErrorW(int p0, char* p1, sbyte* p2, int p3);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsStringW* deb(mcsText* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsStringW* dec(mcsText* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void ded(void* p0, ulong p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dee(mcsCmd* p0);

    /// <summary>
    /// delete receives both the block and a byte size. DeleteBoundBlock passes
    /// sizeof(mcsBoundBlock), DeleteEntityGeometry passes 64 and DeleteTextRefHandle passes 8.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void delete(void* p0, ulong p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int mcsGetIntOptionW(char* p0, int p1, char* p2, char* p3);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsStringW* deg(McsStringW* p0, char* p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsStringW* deh(McsStringW* p0, McsStringW* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsStringW* deh(McsStringW* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern char* dei(McsStringW* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern mcsWorkID* dct(mcsWorkID* p0, _GUID* p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dej(McsStringW* p0);

    /// <summary>
    /// Win32 routine that reads an integer stored under a key in a section of an initialization
    /// file, and returns the given default when the key is absent. GetPrivateProfileInt forwards to
    /// it with every argument unchanged.
    /// </summary>
    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern uint GetPrivateProfileIntW(char* p0, char* p1, int p2, char* p3);

    /// <summary>
    /// Returns a bit set read by the InitArrOption helpers. Bit 0 feeds afr, ahp, aix, atd and cac.
    /// Bit 1 feeds bkk and bzj. Bit 2 feeds aga, ahr, aiz, bfv and cae.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int _eds_GetArrOptions();

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern char* fgy(char* p0, [MarshalAs(UnmanagedType.U2)] char p1);

    /// <summary>
    /// Win32 call that sends a message to a window and waits until it has been handled. SendMessage
    /// forwards its four arguments to it unchanged.
    /// </summary>
    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern long SendMessageW(HWND__* p0, uint p1, ulong p2, long p3);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int dek(fo* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int del(fp* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsStringW* dem(OpaqueSpanS* p0, int p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int den(OpaqueSpanAa* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern long* deo(OpaqueSpanX* p0, int p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int dep(OpaqueSpanX* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int* deq(OpaqueSpanAc* p0, int p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int der(OpaqueSpanAc* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern byte* des(OpaqueSpanAi* p0, int p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern mapidx* det(fo* p0, mapidx* p1, [MarshalAs(UnmanagedType.U1)] bool p2);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern mcsWorkIDArray* deu(fo* p0, mapidx* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern mcsWorkID* dev(fo* p0, mapidx* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern long* fhg(OpaqueSpanX* p0, int p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int* fhh(OpaqueSpanAc* p0, int p1);

    /// <summary>
    /// Each Fill helper first calls a sizing routine (dew, dex, dey, dfr or dge) with the span, the
    /// collection's count and -1. It then calls the matching indexed routine (fhg, fhi, fhh, fhm or
    /// dgb) with a running index to get the place each element is written to.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dew(OpaqueSpanX* p0, long p1, long p2);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern byte* fhi(OpaqueSpanAi* p0, int p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dex(OpaqueSpanAi* p0, long p1, long p2);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dey(OpaqueSpanAc* p0, long p1, long p2);

    /// <summary>
    /// dez through dfo, fhj through fhl and fhn through fho each take a single MCSVariant pointer
    /// and return a native value or a span pointer. dfo returns the variant's MCSVariant.Type tag.
    /// </summary>
    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern OpaqueSpanX* dez(MCSVariant* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern long dfa(MCSVariant* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McGeVector3d* dfb(MCSVariant* p0, McGeVector3d* p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McGePoint3d* dfc(MCSVariant* p0, McGePoint3d* p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern mcsWorkID* dfd(MCSVariant* p0, mcsWorkID* p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern OpaqueSpanAi* dfe(MCSVariant* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int dff(OpaqueSpanAi* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern OpaqueSpanS* dfg(MCSVariant* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern double* dfh(OpaqueSpanAa* p0, int p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern OpaqueSpanAa* dfi(MCSVariant* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern OpaqueSpanAc* dfj(MCSVariant* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsStringW* dfk(MCSVariant* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static extern bool dfl(MCSVariant* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern double dfm(MCSVariant* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int dfn(MCSVariant* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern MCSVariant.Type dfo(MCSVariant* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static extern bool dfp(char* p0, uint p1, uint p2, sbyte* p3, int p4);

    /// <summary>
    /// dfq is overloaded on its second argument: uint, vector, point, work id, long, double,
    /// string, int or bool. The compiler picks the native routine from the static type, so dfq(v,
    /// 5) binds to the int form and dfq(v, 5L) to the long form.
    /// </summary>
    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern MCSVariant* dfq(MCSVariant* p0, uint p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern MCSVariant* dfq(MCSVariant* p0, McGeVector3d* p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern MCSVariant* dfq(MCSVariant* p0, McGePoint3d* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern mcsWorkID* dct(mcsWorkID* p0, mcsWorkID* p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern MCSVariant* dfq(MCSVariant* p0, mcsWorkID* p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern OpaqueSpanX* fhj(MCSVariant* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern double* fhm(OpaqueSpanAa* p0, int p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dfr(OpaqueSpanAa* p0, long p1, long p2);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern OpaqueSpanAa* fhn(MCSVariant* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern OpaqueSpanAi* fhk(MCSVariant* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern OpaqueSpanAc* fho(MCSVariant* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int dfs(OpaqueSpanS* p0, char* p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern OpaqueSpanS* fhl(MCSVariant* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dft(MCSVariant* p0, MCSVariant.Type p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern MCSVariant* dfq(MCSVariant* p0, long p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern MCSVariant* dfq(MCSVariant* p0, double p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern MCSVariant* dfq(MCSVariant* p0, McsStringW* p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern MCSVariant* dfq(MCSVariant* p0, int p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern MCSVariant* dfq(MCSVariant* p0, [MarshalAs(UnmanagedType.U1)] bool p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern MCSVariant* dfu(MCSVariant* p0, MCSVariant* p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern MCSVariant* dfu(MCSVariant* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dfv(MCSVariant* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McGePoint3d* ddo(McGePoint3d* p0, McGePoint3d* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern mcsWorkID* dfw(fp* p0, mapidx* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern mapidx* dfx(fp* p0, mapidx* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static extern bool dfy(mapidx* p0, int p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern mapidx* dfz(mapidx* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dga(mapidx* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern mcsWorkID* fhe(OpaqueSpanAg* p0, int p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsEntityGeometry* dgb(OpaqueSpanQ* p0, int p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsEntityGeometry* dgc(McsEntityGeometry* p0, McsEntityGeometry* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dgd(void* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dge(OpaqueSpanQ* p0, long p1, long p2);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsStringW* fhf(OpaqueSpanS* p0, int p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int dgf(OpaqueSpanS* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsStringW* deg(McsStringW* p0, McsStringW* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dgg(OpaqueSpanS* p0, long p1, long p2);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern OpaqueRefJ* dgh(OpaqueRefJ* p0, IUnknown* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dgi(OpaqueRefC* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern OpaqueRefC* dgj(OpaqueRefC* p0, IUnknown* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dgk(OpaqueRefJ* p0);

    /// <summary>
    /// Win32 call that returns the identifier of the process's current ANSI code page.
    /// </summary>
    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint GetACP();

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsStringW* dgl(McsStringW* p0, McsStringW* p1, uint p2);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static extern bool dgm(mcsWorkID* p0, char* p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int __CxxQueryExceptionSize();

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int __CxxDetectRethrow(void* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    /// <summary>
    /// InitCriticalSection treats a zero return from dgn as failure and then converts GetLastError
    /// into an HRESULT.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int dgn(_RTL_CRITICAL_SECTION* p0, uint p1, uint p2);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern ATL.CAtlComModule* dgo(ATL.CAtlComModule* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dgp(ATL.CAtlComModule* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dgq(ATL.CAtlComModule* p0);

    /// <summary>
    /// InitAssertInRelease copies this result into azu once per call.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool _eds_GetMcsAssertInRelease();

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern MCSUID* dgr(MCSUID* p0, double p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern MCSUID* dgr(MCSUID* p0, long p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern MCSUID* dgr(MCSUID* p0, MCSUID* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dgs(ParserVal* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dgt(void* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern ATL.go* dgu(ATL.go* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dgv(OpaqueSpanK* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _invalid_parameter_noinfo_noreturn();

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void VariantInit(tagVARIANT* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void* GetProcessHeap();

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void free(void* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void* LocalFree(void* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int UnregisterClassW(char* p0, HINSTANCE__* p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int HeapDestroy(void* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void* HeapAlloc(void* p0, uint p1, ulong p2);

    /// <summary>
    /// Win32 call that raises a structured exception with the given code, flags and argument array.
    /// RaiseNativeException passes a count of zero and a null array.
    /// </summary>
    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void RaiseException(uint p0, uint p1, uint p2, ulong* p3);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsStringA* dgw(McsStringA* p0, McsStringA* p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dgx(McsStringA* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void AfxThrowMemoryException();

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void* HeapReAlloc(void* p0, uint p1, void* p2, ulong p3);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern uint SysStringByteLen(char* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void AfxThrowOleException(int p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern char* SysAllocStringByteLen(sbyte* p0, uint p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsStringW* deh(McsStringW* p0, char* p1, HINSTANCE__* p2);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint GetLastError();

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void __ExceptionPtrDestroy(void* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern ulong HeapSize(void* p0, uint p1, void* p2);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void __ExceptionPtrCopy(void* p0, void* p1);

    /// <summary>
    /// The @ prefix lets the C# keyword new serve as a method name. AllocateBytes calls it for
    /// every size. AllocateCount and AllocateBytesAlt call it only for nonzero sizes below 4096.
    /// </summary>
    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void* @new(ulong p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _com_issue_error(int p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int HeapFree(void* p0, uint p1, void* p2);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void __std_exception_destroy(__std_exception_data* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dgy(McGeLineSeg3d* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McNetTextConverter** dgz(OpaqueSpanT* p0, int p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int dha(OpaqueSpanT* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dhb(OpaqueRefI* p0, IMcTextRef* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern IMcTextRef* dhc(OpaqueRefI* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dhd(OpaqueRefI* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern OpaqueRefI* dhe(OpaqueRefI* p0, IUnknown* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern OpaqueRefI* dhe(OpaqueRefI* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dhf(OpaqueSpanQ* p0, OpaqueSpanQ* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int dhg(OpaqueSpanQ* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dhh(OpaqueSpanQ* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dhi(OpaqueSpanJ* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int dhj(OpaqueSpanJ* p0, IMcTextRef* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern OpaqueSpanT* dhk(OpaqueSpanT* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dhl(OpaqueSpanT* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int dhm(OpaqueSpanT* p0, McNetTextConverter* p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McGeMatrix3d* dho(McGeVector3d* p0, McGeMatrix3d* p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static extern bool dhp(McsEntityGeometry* p0, McGeMatrix3d* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dhq(McsEntityGeometry* p0, EMcGeomExtendedProperties p1, int p2);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McGeLineSeg3d* dhr(McGeLineSeg3d* p0, McGePoint3d* p1, McGePoint3d* p2);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsEntityGeometry* ddq(McsEntityGeometry* p0, McGeLineSeg3d* p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McGePoint3d* dhs(mcsBoundBlock* p0, McGePoint3d* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern mcsBoundBlock* dht(mcsBoundBlock* p0, mcsBoundBlock* p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern mcsBoundBlock* dhu(mcsBoundBlock* p0, mcsBoundBlock* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern double* dhv(mcsText* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsEntityGeometry* ddq(McsEntityGeometry* p0, McsEntityGeometry* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int dhw(OpaqueSpanQ* p0, McsEntityGeometry* p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McGePoint3d* dhx(mcsBoundBlock* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McGePoint3d* dhy(McsEntityGeometry* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void dhz(McsEntityGeometry* p0, EntityGeometryTypeEnum p1);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsEntityGeometry* ddq(McsEntityGeometry* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern double round(double p0, int p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int ToleranceToPrecision(double p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsStringA* dgw(McsStringA* p0, sbyte* p1, HINSTANCE__* p2);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsStringW* dia(McsStringA* p0, McsStringW* p1, uint p2);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McsStringA* dib(McsStringW* p0, McsStringA* p1, uint p2);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int dic(IMcObject* p0, _GUID* p1, void** p2);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern McGeVector3d* did(McGeVector3d* p0, double p1, double p2, double p3);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void* _getFiberPtrId();

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void abort();

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_wait(uint p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_notify();

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_unlock();

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_lock();

    /// <summary>
    /// new string(char*) copies characters up to the first null character. A null pointer gives
    /// String.Empty rather than an exception.
    /// </summary>
    internal static unsafe string StringFromPointer(char* st)
	{
		return new string(st);
	}

	internal static unsafe void ReleasePlacer(McPlacer* h)
	{
	}

	internal static unsafe void ReleasePlacerInterface(IMcPlacer* h)
	{
	}

	internal static void MCSUnInit()
	{
	}

	/// <summary>
	/// Reads the GCHandle stored in the first 8 bytes at h and returns its Target cast to RichText.
	/// The slot must have been filled by AllocRichTextHandle and not yet freed, since a zeroed slot
	/// makes GCHandle.FromIntPtr throw InvalidOperationException. A handle with no target yields
	/// null, and a target of another type throws InvalidCastException.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static RichText GetRichTextFromHandle(es* h)
	{
		IntPtr ptr = new IntPtr(*(long*)h);
		GCHandle gCHandle = GCHandle.FromIntPtr(ptr);
		return (RichText)gCHandle.Target;
	}

	/// <summary>
	/// Same steps as GetRichTextFromHandle. The reference returned is the handle's Target itself,
	/// so changes made through it are seen by every other reader of the slot.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static RichText GetRichTextFromHandleCopy(es* h)
	{
		IntPtr ptr = new IntPtr(*(long*)h);
		GCHandle gCHandle = GCHandle.FromIntPtr(ptr);
		return (RichText)gCHandle.Target;
	}

	/// <summary>
	/// Replaces the Target of the handle already stored at h and allocates nothing new, so the slot
	/// must hold a live handle from AllocRichTextHandle. Returns h so a caller can chain the
	/// result.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static es* SetRichTextToHandle(es* h, RichText t)
	{
		IntPtr ptr = new IntPtr(*(long*)h);
		GCHandle gCHandle = GCHandle.FromIntPtr(ptr);
		gCHandle.Target = t;
		return h;
	}

	/// <summary>
	/// Frees the handle and only then zeroes the slot. After that, a later Get or Set on this slot
	/// throws instead of reaching a released handle, and so does a second Free.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeRichTextHandle(es* h)
	{
		IntPtr ptr = new IntPtr(*(long*)h);
		GCHandle gCHandle = GCHandle.FromIntPtr(ptr);
		gCHandle.Free();
		*(long*)h = 0L;
	}

	/// <summary>
	/// Allocates a normal GCHandle with no target and writes its 64-bit value into the first 8
	/// bytes at h, replacing whatever was there. Call FreeRichTextHandle first if the slot may
	/// already hold a live handle. SetRichTextToHandle then gives the handle its object.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal unsafe static es* AllocRichTextHandle(es* h)
	{
		IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc(null));
		*(long*)h = (long)intPtr.ToPointer();
		return h;
	}

	/// <summary>
	/// Always calls ddb on the block first, then uses flag bits in A_0 to decide how the memory is
	/// released. With bit 0 clear nothing more happens. With bit 0 set and bit 2 clear, dcs is
	/// called. With bits 0 and 2 both set, delete is called with sizeof(mcsBoundBlock). So A_0 = 0
	/// runs only ddb, 1 runs ddb then dcs, and 5 runs ddb then delete. The same address is returned
	/// in every case.
	/// </summary>
	internal unsafe static void* DeleteBoundBlock(mcsBoundBlock* h, uint A_0)
	{
		ddb(h);
		if ((A_0 & 1) != 0)
		{
			if ((A_0 & 4) == 0)
			{
				dcs(h);
			}
			else
			{
				delete(h, (ulong)sizeof(mcsBoundBlock));
			}
		}
		return h;
	}

	/// <summary>
	/// IsEqualGUID compares the two 16-byte GUIDs field by field. Its nonzero result becomes true
	/// and zero becomes false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool GuidEquals(_GUID* guidOne, _GUID* guidOther)
	{
		int num;
		if (IsEqualGUID(guidOne, guidOther) == 0)
		{
			num = 0;
		}
		else
		{
			num = 1;
		}
		return (byte)num != 0;
	}

	internal unsafe static uint GetPrivateProfileInt(char* lpAppName, char* lpKeyName, int nDefault, char* lpFileName)
	{
		return GetPrivateProfileIntW(lpAppName, lpKeyName, nDefault, lpFileName);
	}

	/// <summary>
	/// Queries the native options again on every call and keeps only bit 0. For example, an options
	/// value of 5 (binary 101) sets afr to true, and 4 sets it to false.
	/// </summary>
	internal static void InitArrOptionA()
	{
		afr = (_eds_GetArrOptions() & 1) != 0;
	}

	internal unsafe static char* FindLastChar(char* _String, [MarshalAs(UnmanagedType.U2)] char _C)
	{
		return fgy(_String, _C);
	}

	internal unsafe static long SendMessage(HWND__* hWnd, uint Msg, ulong wParam, long lParam)
	{
		return SendMessageW(hWnd, Msg, wParam, lParam);
	}

	/// <summary>
	/// The unsigned shift by 2 followed by &amp; 1 isolates bit 2. So options 4, 5, 6 or 7 set aga,
	/// while 1, 2 or 3 leave it false.
	/// </summary>
	internal static void InitArrOptionB()
	{
		aga = ((uint)_eds_GetArrOptions() >>> 2 & 1) != 0;
	}

	/// <summary>
	/// Packs red into the low byte, green into the next byte and blue into the third, dropping
	/// alpha. For example A=255, R=0x12, G=0x34, B=0x56 gives 0x00563412. Alpha reaches the result
	/// only when red, green and blue are all 0, and then only for alpha 255, 254, 253, 252 or 250,
	/// which puts that alpha in the top byte. Black with any other alpha returns 0.
	/// </summary>
	internal static uint ColorToArgbValue(System.Drawing.Color color)
	{
		uint num = unchecked((uint)(color.B << 16)) | unchecked((uint)(color.G << 8));
		uint num2 = color.R | num;
		if (num2 == 0)
		{
			// The shift is done on an int, so 255 << 24 is -16777216 and 254 << 24 is -33554432.
			// The case labels are these signed results for alpha 255, 254, 253, 252 and 250, and
			// the cast back to uint turns -16777216 into 0xFF000000.
			int num3 = color.A << 24;
			switch (num3)
			{
			case -16777216:
			case -33554432:
			case -50331648:
			case -67108864:
			case -100663296:
				num2 = (uint)num3;
				break;
			}
		}
		return num2;
	}

	/// <summary>
	/// Maps a raw status code onto the hresult enum. 0 and 1 become S_OK and S_FALSE, and two
	/// specific negative codes pass through unchanged. Any other nonnegative value becomes 2, and
	/// any other negative value collapses to one fixed negative code. For example, 7 gives
	/// (hresult)2 and -5 gives (hresult)(-2147467259).
	/// </summary>
	internal static hresult HresultFromInt(int hres)
	{
		if (hres == 0)
		{
			return hresult.S_OK;
		}
		if (hres == 1)
		{
			return hresult.S_FALSE;
		}
		// This is the value that the Converter methods and TextRefSetValue return, so when their
		// results go through this method they reach callers unchanged.
		if (hres == -2147467263)
		{
			return (hresult)(-2147467263);
		}
		if (hres == -2147352565)
		{
			return (hresult)(-2147352565);
		}
		hresult num = ((hres >= 0) ? (hresult)2 : (hresult)(-2147467259));
		return num;
	}

	/// <summary>
	/// Sizes the native geometry array to collection.Count, then fills it index by index. dgb gives
	/// the slot for index num, and dgc receives that slot together with the current element.
	/// collection must not be null, since Count is read before anything else. Because the size is
	/// fixed before enumeration starts, the collection should not yield more items than Count
	/// reported.
	/// </summary>
	internal unsafe static void FillGeomEntArray(mcsGeomEntArray* arr, ICollection<EntityGeometry> collection)
	{
		dge((OpaqueSpanQ*)arr, collection.Count, -1L);
		int num = 0;
		using (IEnumerator<EntityGeometry> enumerator = collection.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				// A cast from a managed EntityGeometry to a pointer can only come from a
				// user-defined explicit conversion on that class. Each element is therefore
				// converted before dgc sees it.
				dgc(dgb((OpaqueSpanQ*)arr, num), (McsEntityGeometry*)enumerator.Current);
				num++;
			}
		}
	}

	/// <summary>
	/// Decides whether a value counts as simple. Null is rejected. Any non-Object type code is
	/// accepted: numbers, bool, char, string, decimal, DateTime, and enums, which report their
	/// underlying integer code. Collections are judged by their element type. Among other objects,
	/// only McObjectId, Point3d and Vector3d are accepted.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsSimpleDataType(object obj)
	{
		if (obj == null)
		{
			return false;
		}
		switch (Type.GetTypeCode(obj.GetType()))
		{
		case TypeCode.Empty:
		case TypeCode.DBNull:
			return false;
		case TypeCode.Object:
			break;
		default:
			return true;
		}
		Type type = obj.GetType();
		// Arrays, generic types that implement ICollection<T>, and anything implementing the
		// non-generic ICollection are judged by an element type. A string never gets this far,
		// because its type code is String and it was accepted above.
		if (type.IsArray || (type.IsGenericType && Array.Exists(type.GetInterfaces(), i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>))) || typeof(ICollection).IsAssignableFrom(type))
		{
			Type type2 = null;
			// For a generic type, the first type argument is taken as the element type. So
			// Dictionary<string, int> is judged by string and accepted, and its int values play no
			// part.
			if (type.IsGenericType)
			{
				Type[] genericArguments = type.GetGenericArguments();
				if (genericArguments.Length != 0)
				{
					type2 = genericArguments[0];
				}
			}
			else if (type.IsArray)
			{
				type2 = type.GetElementType();
			}
			else if (obj is ICollection cols)
			{
				// For a non-generic collection, the type of its first element decides. An empty
				// collection leaves type2 null and ends in false. A null first element throws
				// NullReferenceException at GetType.
				ArrayList arrayList = new ArrayList(cols);
				if (arrayList.Count > 0)
				{
					type2 = arrayList[0].GetType();
					// The array built here is discarded. The call still has an effect: it throws
					// InvalidCastException when a later element cannot be stored in an array of
					// the first element's type, for example an ArrayList holding 1 and "a".
					arrayList.ToArray(type2);
				}
			}
			// Type.IsAssignableFrom returns false for a null argument, so a missing element type
			// falls through to the final return false.
			if (typeof(Enum).IsAssignableFrom(type2))
			{
				return true;
			}
			if (type2 != null)
			{
				// Element types with an Object type code are rejected even when the element alone
				// would pass. A List<Point3d> or an object[] returns false, while int[],
				// List<string> and List<DateTime> return true.
				switch (Type.GetTypeCode(type2))
				{
				case TypeCode.Empty:
				case TypeCode.Object:
				case TypeCode.DBNull:
				default:
					return false;
				case TypeCode.Boolean:
				case TypeCode.Char:
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
				case TypeCode.DateTime:
				case TypeCode.String:
					return true;
				}
			}
			return false;
		}
		// Reached only by objects that are not collections. Exactly these three types are
		// accepted, compared by exact type identity.
		if (type == typeof(McObjectId) || type == typeof(Point3d))
		{
			return true;
		}
		return (type == typeof(Vector3d)) ? true : false;
	}

	/// <summary>
	/// Passes the variant to cik with null as the second argument and returns cik's result as is.
	/// </summary>
	internal unsafe static object VariantToObject(MCSVariant* @var)
	{
		return cik(@var, null);
	}

	/// <summary>
	/// A null collection leaves arr untouched and unsized. Otherwise the span is sized to Count and
	/// each bool is stored as an int, 1 for true and 0 for false. An empty collection still resizes
	/// the span to 0 elements.
	/// </summary>
	internal unsafe static void FillBoolArray(OpaqueSpanAc* arr, ICollection<bool> collection)
	{
		if (collection != null)
		{
			dey(arr, collection.Count, -1L);
			int num = 0;
			using IEnumerator<bool> enumerator = collection.GetEnumerator();
			while (enumerator.MoveNext())
			{
				int num2 = (enumerator.Current ? 1 : 0);
				*fhh(arr, num) = num2;
				num++;
			}
		}
	}

	/// <summary>
	/// Same null and sizing rules as FillBoolArray. Bytes are stored one per slot through the
	/// byte-span routines dex and fhi, with no conversion.
	/// </summary>
	internal unsafe static void FillByteArray(OpaqueSpanAi* arr, ICollection<byte> collection)
	{
		if (collection != null)
		{
			dex(arr, collection.Count, -1L);
			int num = 0;
			using IEnumerator<byte> enumerator = collection.GetEnumerator();
			while (enumerator.MoveNext())
			{
				*fhi(arr, num) = enumerator.Current;
				num++;
			}
		}
	}

	/// <summary>
	/// Each short is sign-extended into an int slot, so -2 stays -2 and 32767 stays 32767.
	/// </summary>
	internal unsafe static void FillShortArray(OpaqueSpanAc* arr, ICollection<short> collection)
	{
		if (collection != null)
		{
			dey(arr, collection.Count, -1L);
			int num = 0;
			using IEnumerator<short> enumerator = collection.GetEnumerator();
			while (enumerator.MoveNext())
			{
				int num2 = enumerator.Current;
				*fhh(arr, num) = num2;
				num++;
			}
		}
	}

	/// <summary>
	/// Each ushort widens into an int slot with no sign change, so 65535 is stored as 65535, not
	/// -1.
	/// </summary>
	internal unsafe static void FillUShortArray(OpaqueSpanAc* arr, ICollection<ushort> collection)
	{
		if (collection != null)
		{
			dey(arr, collection.Count, -1L);
			int num = 0;
			using IEnumerator<ushort> enumerator = collection.GetEnumerator();
			while (enumerator.MoveNext())
			{
				int num2 = enumerator.Current;
				*fhh(arr, num) = num2;
				num++;
			}
		}
	}

	/// <summary>
	/// Ints go into the int slots as they are. The sizing call and the null guard match the other
	/// Fill helpers.
	/// </summary>
	internal unsafe static void FillIntArray(OpaqueSpanAc* arr, ICollection<int> collection)
	{
		if (collection != null)
		{
			dey(arr, collection.Count, -1L);
			int num = 0;
			using IEnumerator<int> enumerator = collection.GetEnumerator();
			while (enumerator.MoveNext())
			{
				*fhh(arr, num) = enumerator.Current;
				num++;
			}
		}
	}

	/// <summary>
	/// Each uint is reinterpreted as int by an unchecked cast, so values above int.MaxValue turn
	/// negative. For example, 4000000000 is stored as -294967296, and reading it back as uint
	/// restores 4000000000.
	/// </summary>
	internal unsafe static void FillUIntArray(OpaqueSpanAc* arr, ICollection<uint> collection)
	{
		if (collection != null)
		{
			dey(arr, collection.Count, -1L);
			int num = 0;
			using IEnumerator<uint> enumerator = collection.GetEnumerator();
			while (enumerator.MoveNext())
			{
				*fhh(arr, num) = (int)enumerator.Current;
				num++;
			}
		}
	}

	/// <summary>
	/// Each sbyte is sign-extended into an int slot, so -128 is stored as -128.
	/// </summary>
	internal unsafe static void FillSByteArray(OpaqueSpanAc* arr, ICollection<sbyte> collection)
	{
		if (collection != null)
		{
			dey(arr, collection.Count, -1L);
			int num = 0;
			using IEnumerator<sbyte> enumerator = collection.GetEnumerator();
			while (enumerator.MoveNext())
			{
				int num2 = enumerator.Current;
				*fhh(arr, num) = num2;
				num++;
			}
		}
	}

	/// <summary>
	/// Doubles are stored as they are through the double-span routines dfr and fhm.
	/// </summary>
	internal unsafe static void FillDoubleArray(OpaqueSpanAa* arr, ICollection<double> collection)
	{
		if (collection != null)
		{
			dfr(arr, collection.Count, -1L);
			int num = 0;
			using IEnumerator<double> enumerator = collection.GetEnumerator();
			while (enumerator.MoveNext())
			{
				*fhm(arr, num) = enumerator.Current;
				num++;
			}
		}
	}

	/// <summary>
	/// Floats widen to double exactly, but the stored double carries the float's rounding. So 0.1f
	/// is stored as 0.100000001490116..., not 0.1.
	/// </summary>
	internal unsafe static void FillFloatArray(OpaqueSpanAa* arr, ICollection<float> collection)
	{
		if (collection != null)
		{
			dfr(arr, collection.Count, -1L);
			int num = 0;
			using IEnumerator<float> enumerator = collection.GetEnumerator();
			while (enumerator.MoveNext())
			{
				double num2 = enumerator.Current;
				*fhm(arr, num) = num2;
				num++;
			}
		}
	}

	/// <summary>
	/// Longs are stored as they are through the long-span routines dew and fhg.
	/// </summary>
	internal unsafe static void FillLongArray(OpaqueSpanX* arr, ICollection<long> collection)
	{
		if (collection != null)
		{
			dew(arr, collection.Count, -1L);
			int num = 0;
			using IEnumerator<long> enumerator = collection.GetEnumerator();
			while (enumerator.MoveNext())
			{
				*fhg(arr, num) = enumerator.Current;
				num++;
			}
		}
	}

	/// <summary>
	/// Each ulong is reinterpreted as long, so ulong.MaxValue is stored as -1 and 2^63 as
	/// long.MinValue.
	/// </summary>
	internal unsafe static void FillULongArray(OpaqueSpanX* arr, ICollection<ulong> collection)
	{
		if (collection != null)
		{
			dew(arr, collection.Count, -1L);
			int num = 0;
			using IEnumerator<ulong> enumerator = collection.GetEnumerator();
			while (enumerator.MoveNext())
			{
				*fhg(arr, num) = (long)enumerator.Current;
				num++;
			}
		}
	}

	/// <summary>
	/// Uses the same flag rules as DeleteBoundBlock, with ddl as the first call. Bit 0 alone
	/// releases through dgd. Bits 0 and 2 together call delete with a fixed size of 64 bytes.
	/// </summary>
	internal unsafe static void* DeleteEntityGeometry(McsEntityGeometry* h, uint A_0)
	{
		ddl(h);
		if ((A_0 & 1) != 0)
		{
			if ((A_0 & 4) == 0)
			{
				dgd(h);
			}
			else
			{
				delete(h, 64uL);
			}
		}
		return h;
	}

	/// <summary>
	/// Same bit-0 rule as InitArrOptionA, stored in ahp.
	/// </summary>
	internal static void InitArrOptionC()
	{
		ahp = ((uint)_eds_GetArrOptions() & 1) != 0;
	}

	/// <summary>
	/// Same bit-2 rule as InitArrOptionB, stored in ahr.
	/// </summary>
	internal static void InitArrOptionD()
	{
		ahr = ((uint)_eds_GetArrOptions() >>> 2 & 1) != 0;
	}

	/// <summary>
	/// Inverse of ColorToArgbValue. The five top-byte-only values decode to black with alpha 255,
	/// 254, 253, 252 or 250. Any other value is read as red in the low byte, green in the next and
	/// blue in the third, with alpha forced to 255 and the top byte ignored. So 0x00563412 gives
	/// R=0x12, G=0x34, B=0x56, and 0 gives opaque black even when it came from black with alpha
	/// 100.
	/// </summary>
	internal static System.Drawing.Color ArgbFromUInt(uint clr)
	{
		switch (clr)
		{
		case 4278190080u:
			return System.Drawing.Color.FromArgb(255, 0, 0, 0);
		case 4261412864u:
			return System.Drawing.Color.FromArgb(254, 0, 0, 0);
		case 4244635648u:
			return System.Drawing.Color.FromArgb(253, 0, 0, 0);
		case 4227858432u:
			return System.Drawing.Color.FromArgb(252, 0, 0, 0);
		case 4194304000u:
			return System.Drawing.Color.FromArgb(250, 0, 0, 0);
		default:
			// (ushort)clr keeps the low 16 bits, and >> 8 then leaves bits 8 to 15 as green.
			// (byte)(clr >> 16) takes bits 16 to 23 as blue. The three-argument FromArgb sets
			// alpha to 255.
			return System.Drawing.Color.FromArgb((byte)clr, (byte)((uint)(ushort)clr >> 8), (byte)(clr >> 16));
		}
	}

	internal unsafe static int TextRefLeaveText(McNetTextRef* h, [MarshalAs(UnmanagedType.U1)] bool fLeaveText)
	{
		return 0;
	}

	internal unsafe static int TextRefGetCount(McNetTextRef* h)
	{
		return 0;
	}

	internal unsafe static int TextRefSetProperty(McNetTextRef* h, char* stProperty)
	{
		return 0;
	}

	internal unsafe static int TextRefGetFlag(McNetTextRef* h)
	{
		return 0;
	}

	internal unsafe static int TextRefGetState(McNetTextRef* h)
	{
		return 0;
	}

	internal unsafe static int TextRefSetAlignment(McNetTextRef* h, int tomValue)
	{
		return 0;
	}

	internal unsafe static int TextRefSetStream(McNetTextRef* h, IMcsStream* pValue)
	{
		return 0;
	}

	internal unsafe static int TextRefSetParentWindow(McNetTextRef* h, HWND__* hParent)
	{
		return 0;
	}

	internal unsafe static McsVertTextAlignEnum TextRefGetVertAlign(McNetTextRef* h)
	{
		return default(McsVertTextAlignEnum);
	}

	internal unsafe static int TextRefSetVertAlign(McNetTextRef* h, McsVertTextAlignEnum Val)
	{
		return 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TextRefIsEmpty(McNetTextRef* h)
	{
		return false;
	}

	internal unsafe static int TextRefSetValue(McNetTextRef* h, char* stValue)
	{
		return -2147467263;
	}

	internal unsafe static int TextRefSetEnabled(McNetTextRef* h, [MarshalAs(UnmanagedType.U1)] bool tomValue)
	{
		return 0;
	}

	internal unsafe static int TextRefSetSourceProperty(McNetTextRef* h, mcsPropertyType type, mcsWorkID* idSource, char* stSource, char* stTarget, char* stFormula)
	{
		return 0;
	}

	internal unsafe static int TextRefSetObjectText(McNetTextRef* h, IMcObject* pObject, char* Text, int fTemplate)
	{
		return 0;
	}

	internal unsafe static int TextRefSetEntity(McNetTextRef* h, IMcEntity* pObject)
	{
		return 0;
	}

	internal unsafe static int TextRefSetGeometry(McNetTextRef* h, mcsGeomEntArray* Geom)
	{
		return 0;
	}

	internal unsafe static int TextRefSetUrl(McNetTextRef* h, char* lpszUrl)
	{
		return 0;
	}

	internal unsafe static int TextRefClear(McNetTextRef* h)
	{
		return 0;
	}

	internal unsafe static int TextRefBindProperty(McNetTextRef* h, char* stProperty, IMcEntity* pDataSource)
	{
		return 0;
	}

	/// <summary>
	/// Same slot rules as the RichText helpers. The first 8 bytes at h must hold a live GCHandle
	/// from AllocEmbeddedObjectHandle, and its Target is cast to EmbeddedObject.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static EmbeddedObject GetEmbeddedObjectFromHandle(fz* h)
	{
		IntPtr ptr = new IntPtr(*(long*)h);
		GCHandle gCHandle = GCHandle.FromIntPtr(ptr);
		return (EmbeddedObject)gCHandle.Target;
	}

	/// <summary>
	/// Bit 0 of the native options, stored in aix.
	/// </summary>
	internal static void InitArrOptionE()
	{
		aix = ((uint)_eds_GetArrOptions() & 1) != 0;
	}

	/// <summary>
	/// Bit 2 of the native options, stored in aiz.
	/// </summary>
	internal static void InitArrOptionF()
	{
		aiz = ((uint)_eds_GetArrOptions() >>> 2 & 1) != 0;
	}

	/// <summary>
	/// Returns _Where unchanged and never reads _Size. The caller's memory is used as is, so it
	/// must already be at least _Size bytes.
	/// </summary>
	internal unsafe static void* PlacementNew(ulong _Size, void* _Where)
	{
		return _Where;
	}

	/// <summary>
	/// Values that are 0 or already have the top bit set (zero or negative when read as int) pass
	/// through unchanged. Any other value keeps its low 16 bits and gets 0x8007 in the high half.
	/// For example, 5 gives 0x80070005, which is -2147024891 as an int, and 0x12345 gives
	/// 0x80072345 because bit 16 is dropped.
	/// </summary>
	internal static int HRESULT_FROM_WIN32(uint x)
	{
		uint result = (((int)x <= 0) ? x : ((x & 0xFFFF) | 0x80070000u));
		return (int)result;
	}

	/// <summary>
	/// Forms the exact product in 64 bits and stores it only if it fits in a uint. Otherwise it
	/// returns a fixed negative code and leaves *piResult unchanged. For example, 65536 * 65535 =
	/// 4294901760 fits, while 70000 * 70000 = 4900000000 does not.
	/// </summary>
	internal unsafe static int MultiplyUInt(uint* piResult, uint iLeft, uint iRight)
	{
		// The signed 64-bit product can wrap, as it does for uint.MaxValue squared. The cast to
		// ulong still recovers the exact value, because the true product is always below 2^64.
		ulong num = (ulong)((long)iLeft * (long)iRight);
		if (num > uint.MaxValue)
		{
			return -2147024362;
		}
		*(int*)piResult = (int)num;
		return 0;
	}

	/// <summary>
	/// Raises the exception with no extra arguments. Both the count and the array pointer are zero.
	/// </summary>
	internal unsafe static void RaiseNativeException(uint dwExceptionCode, uint dwExceptionFlags)
	{
		RaiseException(dwExceptionCode, dwExceptionFlags, 0u, null);
	}

	/// <summary>
	/// One specific code goes to AfxThrowMemoryException first. Every other code goes straight to
	/// AfxThrowOleException with hr unchanged.
	/// </summary>
	internal static void ThrowOleOrMemory(int hr)
	{
		if ((uint)hr == 2147942414u)
		{
			AfxThrowMemoryException();
		}
		AfxThrowOleException(hr);
	}

	internal unsafe static void InitCriticalSectionWrapper(ATL.CComCriticalSection* h)
	{
	}

	/// <summary>
	/// Returns 0 on success. When dgn returns 0, the last Win32 error is converted into an HRESULT
	/// with the same formula as HRESULT_FROM_WIN32, so error 5 becomes 0x80070005.
	/// </summary>
	internal unsafe static int InitCriticalSection(ATL.CComCriticalSection* h)
	{
		int result = 0;
		if (dgn((_RTL_CRITICAL_SECTION*)h, 0u, 0u) == 0)
		{
			uint lastError = GetLastError();
			uint num = (((int)lastError <= 0) ? lastError : ((lastError & 0xFFFF) | 0x80070000u));
			result = (int)num;
		}
		return result;
	}

	/// <summary>
	/// Returns 0 every time, since the Win32 DeleteCriticalSection call has no result to pass on.
	/// </summary>
	internal unsafe static int DeleteCriticalSectionWrapper(ATL.CComCriticalSection* h)
	{
		DeleteCriticalSection((_RTL_CRITICAL_SECTION*)h);
		return 0;
	}

	/// <summary>
	/// Reads the BSTR pointer held in the first 8 bytes at h, and a null pointer returns null.
	/// Otherwise SysStringByteLen gives the string's length in bytes, and SysAllocStringByteLen
	/// allocates a new BSTR holding those same bytes. The result is a separate string that the
	/// caller owns and must free.
	/// </summary>
	internal unsafe static char* AllocBstrFromHandle(ATL.CComBSTR* h)
	{
		ulong num = (ulong)(*(long*)h);
		if ((((num == 0) ? 1 : 0) & 0xFF) != 0)
		{
			return null;
		}
		if (num != 0)
		{
			return SysAllocStringByteLen((sbyte*)(*(long*)h), SysStringByteLen((char*)num));
		}
		return SysAllocStringByteLen(null, 0u);
	}

	/// <summary>
	/// True exactly when the stored BSTR pointer is zero. An allocated empty BSTR is not null, so
	/// it returns false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool BstrIsNull(ATL.CComBSTR* h)
	{
		int num;
		if (*(long*)h == 0L)
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		byte b = (byte)num;
		return (uint)b != 0;
	}

	/// <summary>
	/// VariantCopy first clears whatever the destination owns and then copies pSrc into it. So h
	/// must already hold an initialized VARIANT. The HRESULT is returned unchanged.
	/// </summary>
	internal unsafe static int CopyVariant(ATL.CComVariant* h, tagVARIANT* pSrc)
	{
		return VariantCopy((tagVARIANT*)h, pSrc);
	}

	/// <summary>
	/// Stores the manager pointer in the first 8 bytes at h, replacing any earlier pointer without
	/// releasing it.
	/// </summary>
	internal unsafe static void SetStringManager(ATL.CNilStringData* h, ATL.IAtlStringMgr* pMgr)
	{
		*(long*)h = (long)pMgr;
	}

	/// <summary>
	/// Copies the 8-byte value from span into h and returns h. Passing the same address for both
	/// leaves the value as it was.
	/// </summary>
	[SpecialName]
	internal unsafe static ATL.CFileTimeSpan* AssignFileTimeSpan(ATL.CFileTimeSpan* h, ATL.CFileTimeSpan* span)
	{
		*(long*)h = *(long*)span;
		return h;
	}

	internal static int _AfxInitManaged()
	{
		return 0;
	}

	[SpecialName]
	internal unsafe static CDumpContext* AssignDumpContext(CDumpContext* h, CDumpContext* dcSrc)
	{
		return h;
	}

	/// <summary>
	/// Transfers the 8-byte handle value from h to n and leaves h zero, so afterwards only n refers
	/// to the handle. The value is read before h is cleared, so passing the same address for both
	/// keeps the handle. Any value already in n is overwritten, not closed.
	/// </summary>
	[SpecialName]
	internal unsafe static ATL.CHandle* MoveHandle(ATL.CHandle* n, ATL.CHandle* h)
	{
		void* ptr = (void*)*(long*)h;
		*(long*)h = 0L;
		*(long*)n = (long)ptr;
		return n;
	}

	/// <summary>
	/// Overwrites the value stored in n with h and does not close the value that was there.
	/// </summary>
	internal unsafe static void AttachHandle(ATL.CHandle* n, void* h)
	{
		*(long*)n = (long)h;
	}

	/// <summary>
	/// Returns the stored value and zeroes the slot, which hands ownership to the caller. An empty
	/// slot returns null.
	/// </summary>
	internal unsafe static void* DetachHandle(ATL.CHandle* h)
	{
		long result = *(long*)h;
		*(long*)h = 0L;
		return (void*)result;
	}

	internal unsafe static ATL.CAtlReleaseManagedClassFactories* ReturnClassFactories(ATL.CAtlReleaseManagedClassFactories* h)
	{
		return h;
	}

	internal unsafe static void RegisterAtExit()
	{
		_atexit_m(&cnn);
	}

	internal unsafe static ATL.IAtlStringMgr* GetStringManagerInterface(ATL.CAtlStringMgr* h)
	{
		return (ATL.IAtlStringMgr*)(void*)h;
	}

	internal static void NoOpInit()
	{
	}

	internal unsafe static void NoOpStringMgr(ATL.CAtlStringMgr* h)
	{
	}

	internal unsafe static ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* InitStringMgrStatics(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* h)
	{
		cnu();
		return h;
	}

	internal unsafe static void InitStringMgrOnce()
	{
		cnu();
	}

	internal static long MaxInt64()
	{
		return long.MaxValue;
	}

	internal unsafe static void DestroyExceptionPtr(std.exception_ptr* h)
	{
		__ExceptionPtrDestroy(h);
	}

	[SpecialName]
	internal unsafe static std.exception_ptr* AssignExceptionPtr(std.exception_ptr* h, std.exception_ptr* _Rhs)
	{
		__ExceptionPtrCopy(h, _Rhs);
		return h;
	}

	internal unsafe static void CopyByte(sbyte* _Left, sbyte* _Right)
	{
		*_Left = *_Right;
	}

	internal unsafe static void NoOpContainer(std._Container_base0* h)
	{
	}

	/// <summary>
	/// Zeroes the first 8 bytes at h and never reads A_0, so h starts with no link to the source's
	/// data.
	/// </summary>
	[SpecialName]
	internal unsafe static std._Container_base12* ResetContainerBase(std._Container_base12* h, std._Container_base12* A_0)
	{
		*(long*)h = 0L;
		return h;
	}

	/// <summary>
	/// Copies the first 8 bytes of _Parent into h. When _Parent is null, h keeps whatever it held
	/// before.
	/// </summary>
	internal unsafe static void InitIteratorBase(std._Iterator_base12* h, std._Container_base12* _Parent)
	{
		if (_Parent != null)
		{
			*(long*)h = *(long*)_Parent;
		}
	}

	internal static ulong IdentityCount(ulong _Count)
	{
		return _Count;
	}

	internal unsafe static void* AllocateBytes(ulong _Bytes)
	{
		return @new(_Bytes);
	}

	/// <summary>
	/// Only negative values count as failures. _com_issue_error, which throws, runs for hr &lt; 0,
	/// while 0 and positive codes such as 1 return quietly.
	/// </summary>
	internal static void ThrowIfComError(int hr)
	{
		if (hr < 0)
		{
			_com_issue_error(hr);
		}
	}

	/// <summary>
	/// Initializes h as an empty VARIANT before copying, so VariantCopy does not try to free
	/// whatever bytes h held. A failed copy is raised through _com_issue_error; otherwise h is
	/// returned.
	/// </summary>
	[SpecialName]
	internal unsafe static _variant_t* AssignVariant(_variant_t* h, _variant_t* varSrc)
	{
		VariantInit((tagVARIANT*)h);
		int num = VariantCopy((tagVARIANT*)h, (tagVARIANT*)varSrc);
		if (num < 0)
		{
			_com_issue_error(num);
		}
		return h;
	}

	[SpecialName]
	internal unsafe static std.ir* AssignIr(std.ir* h, std.ir* A_0)
	{
		return h;
	}

	/// <summary>
	/// Stores the native flag in azu at the time of the call. Later native changes are not seen
	/// until this runs again.
	/// </summary>
	internal static void InitAssertInRelease()
	{
		azu = _eds_GetMcsAssertInRelease();
	}

	/// <summary>
	/// Bit 0 of the native options, stored in atd.
	/// </summary>
	internal static void InitArrOptionG()
	{
		atd = ((uint)_eds_GetArrOptions() & 1) != 0;
	}

	/// <summary>
	/// The shift by 1 isolates bit 1, so options 2 or 3 set bkk and 1 or 4 leave it false.
	/// </summary>
	internal static void InitArrOptionH()
	{
		bkk = ((uint)_eds_GetArrOptions() >>> 1 & 1) != 0;
	}

	/// <summary>
	/// Bit 2 of the native options, stored in bfv.
	/// </summary>
	internal static void InitArrOptionI()
	{
		bfv = ((uint)_eds_GetArrOptions() >>> 2 & 1) != 0;
	}

	internal static void InitBdnFromAut()
	{
		bdn = aut;
	}

	internal static void InitAzzFromAqv()
	{
		azz = aqv;
	}

	internal unsafe static void NoOpStringNq(std.nq* h)
	{
	}

	internal unsafe static void NoOpStringNu(std.nu* h)
	{
	}

	internal unsafe static void NoOpStringNy(std.ny* h)
	{
	}

	internal unsafe static void NoOpBxty(std.ny._Bxty* h)
	{
	}

	internal unsafe static std.oc* ReturnAllocator(std.oc* h, std.oc* _Al)
	{
		return h;
	}

	internal unsafe static std.ny* CastToStringNy(std.nq* h)
	{
		return (std.ny*)h;
	}

	internal unsafe static std.ny* CastToStringNyAlt(std.nq* h)
	{
		return (std.ny*)h;
	}

	internal unsafe static std.oc* CastToAllocator(std.nq* h)
	{
		return (std.oc*)h;
	}

	internal unsafe static std.oc* CastToAllocatorAlt(std.nq* h)
	{
		return (std.oc*)h;
	}

	internal unsafe static void NoOpStringNqAlt(std.nq* h)
	{
	}

	/// <summary>
	/// Returns long.MaxValue widened to ulong, 9223372036854775807, which is half of the
	/// ulong.MaxValue returned by MaxSizeFromAllocator, rounded down.
	/// </summary>
	internal unsafe static ulong MaxSizeFromIq(std.iq* h)
	{
		return long.MaxValue;
	}

	/// <summary>
	/// Returns the pointer to the larger of the two values, and _Left on a tie. With 3 at _Left and
	/// 7 at _Right it returns _Right.
	/// </summary>
	internal unsafe static ulong* MaxULongPointer(ulong* _Left, ulong* _Right)
	{
		if (*_Left < *_Right)
		{
			return _Right;
		}
		return _Left;
	}

	internal unsafe static sbyte* AllocateCount(std.oc* h, ulong _Count)
	{
		return (sbyte*)((_Count < 4096) ? ((_Count != 0L) ? @new(_Count) : null) : cwr(_Count));
	}

	internal unsafe static std.ny* CastNuToStringNy(std.nu* h)
	{
		return (std.ny*)h;
	}

	internal unsafe static std.ny* CastNuToStringNyAlt(std.nu* h)
	{
		return (std.ny*)h;
	}

	internal unsafe static std.oc* CastNuToAllocator(std.nu* h)
	{
		return (std.oc*)h;
	}

	internal unsafe static std.oc* CastNuToAllocatorAlt(std.nu* h)
	{
		return (std.oc*)h;
	}

	/// <summary>
	/// Returns ulong.MaxValue whatever A_0 points to.
	/// </summary>
	internal unsafe static ulong MaxSizeFromAllocator(std.oc* A_0)
	{
		return ulong.MaxValue;
	}

	/// <summary>
	/// Checks for room before adding, so the check itself cannot overflow. With tLeft =
	/// ulong.MaxValue - 1, a tRight of 1 fits and stores ulong.MaxValue, while a tRight of 2
	/// returns a fixed negative code and leaves *ptResult unchanged.
	/// </summary>
	internal unsafe static int AddULongChecked(ulong* ptResult, ulong tLeft, ulong tRight)
	{
		if (ulong.MaxValue - tLeft < tRight)
		{
			return -2147024362;
		}
		*(long*)ptResult = (long)(tLeft + tRight);
		return 0;
	}

	internal unsafe static ATL.oo* RegisterCategoryOo(ATL.oo* h, char* pszCategoryName)
	{
		return h;
	}

	internal unsafe static ATL.oq* RegisterCategoryOq(ATL.oq* h, char* pszCategoryName)
	{
		return h;
	}

	internal unsafe static ATL.ot* RegisterCategoryOt(ATL.ot* h, char* pszCategoryName)
	{
		return h;
	}

	internal unsafe static ATL.ov* RegisterCategoryOv(ATL.ov* h, char* pszCategoryName)
	{
		return h;
	}

	internal unsafe static ATL.ox* RegisterCategoryOx(ATL.ox* h, char* pszCategoryName)
	{
		return h;
	}

	internal unsafe static ATL.oz* RegisterCategoryOz(ATL.oz* h, char* pszCategoryName)
	{
		return h;
	}

	internal unsafe static ATL.pb* RegisterCategoryPb(ATL.pb* h, char* pszCategoryName)
	{
		return h;
	}

	internal unsafe static ATL.pd* RegisterCategoryPd(ATL.pd* h, char* pszCategoryName)
	{
		return h;
	}

	internal unsafe static ATL.pf* RegisterCategoryPf(ATL.pf* h, char* pszCategoryName)
	{
		return h;
	}

	internal unsafe static ATL.ph* RegisterCategoryPh(ATL.ph* h, char* pszCategoryName)
	{
		return h;
	}

	internal unsafe static ATL.pj* RegisterCategoryPj(ATL.pj* h, char* pszCategoryName)
	{
		return h;
	}

	internal unsafe static ATL.pl* RegisterCategoryPl(ATL.pl* h, char* pszCategoryName)
	{
		return h;
	}

	internal unsafe static ATL.pn* RegisterCategoryPn(ATL.pn* h, char* pszCategoryName)
	{
		return h;
	}

	internal unsafe static ATL.pp* RegisterCategoryPp(ATL.pp* h, char* pszCategoryName)
	{
		return h;
	}

	internal unsafe static ATL.pr* RegisterCategoryPr(ATL.pr* h, char* pszCategoryName)
	{
		return h;
	}

	internal unsafe static ATL.pt* RegisterCategoryPt(ATL.pt* h, char* pszCategoryName)
	{
		return h;
	}

	internal unsafe static ATL.pv* RegisterCategoryPv(ATL.pv* h, char* pszCategoryName)
	{
		return h;
	}

	internal unsafe static ATL.px* RegisterCategoryPx(ATL.px* h, char* pszCategoryName)
	{
		return h;
	}

	internal unsafe static ATL.pz* RegisterCategoryPz(ATL.pz* h, char* pszCategoryName)
	{
		return h;
	}

	internal unsafe static ATL.qb* RegisterCategoryQb(ATL.qb* h, char* pszCategoryName)
	{
		return h;
	}

	internal unsafe static ATL.qd* RegisterCategoryQd(ATL.qd* h, char* pszCategoryName)
	{
		return h;
	}

	internal unsafe static ATL.qf* RegisterCategoryQf(ATL.qf* h, char* pszCategoryName)
	{
		return h;
	}

	internal unsafe static ATL.qh* RegisterCategoryQh(ATL.qh* h, char* pszCategoryName)
	{
		return h;
	}

	/// <summary>
	/// A zero tLeft stores 0 at once, which also keeps the division below from dividing by zero.
	/// Otherwise the product fits exactly when tRight is at most ulong.MaxValue / tLeft. For
	/// example, 2^32 times 2^32 fails, because 18446744073709551615 / 4294967296 is 4294967295.
	/// </summary>
	internal unsafe static int MultiplyULongChecked(ulong* ptResult, ulong tLeft, ulong tRight)
	{
		if (tLeft == 0L)
		{
			*(long*)ptResult = 0L;
			return 0;
		}
		if (ulong.MaxValue / tLeft < tRight)
		{
			return -2147024362;
		}
		*(long*)ptResult = (long)(tLeft * tRight);
		return 0;
	}

	/// <summary>
	/// Same room check in 32-bit signed form. With tLeft = 2147483000, room is int.MaxValue -
	/// 2147483000 = 647, so a tRight of 600 is stored as 2147483600 and 1000 returns the error
	/// code.
	/// </summary>
	internal unsafe static int AddIntChecked(int* ptResult, int tLeft, int tRight)
	{
		if (int.MaxValue - tLeft < tRight)
		{
			return -2147024362;
		}
		*(int*)ptResult = tLeft + tRight;
		return 0;
	}

	internal unsafe static void ResetNd(ATL.nd* h)
	{
		ctw(h);
	}

	/// <summary>
	/// Rounds n up to a multiple of nAlign by adding nAlign - 1 and clearing the low bits. This
	/// holds only when nAlign is a power of two. For example, n = 13 with nAlign = 8 gives 20 &amp;
	/// ~7 = 16, n = 16 stays 16, and n = 0 stays 0.
	/// </summary>
	internal static int AlignUp(int n, uint nAlign)
	{
		return (n + (int)nAlign - 1) & ~((int)nAlign - 1);
	}

	/// <summary>
	/// Same room check as AddULongChecked in 32 bits. For example, 4294967000 + 300 fails, because
	/// uint.MaxValue - 4294967000 is only 295.
	/// </summary>
	internal unsafe static int AddUIntChecked(uint* ptResult, uint tLeft, uint tRight)
	{
		if (uint.MaxValue - tLeft < tRight)
		{
			return -2147024362;
		}
		*(int*)ptResult = (int)(tLeft + tRight);
		return 0;
	}

	/// <summary>
	/// Returns the pointer to the smaller of the two values, and _Left on a tie, the mirror of
	/// MaxULongPointer. With 3 at _Left and 7 at _Right it returns _Left.
	/// </summary>
	internal unsafe static ulong* MaxULongPointerAlt(ulong* _Left, ulong* _Right)
	{
		if (*_Right < *_Left)
		{
			return _Right;
		}
		return _Left;
	}

	internal unsafe static sbyte* IdentityBytePointer(sbyte* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static sbyte** IdentityByteHandle(sbyte** _Val)
	{
		return _Val;
	}

	internal unsafe static void NoOpDeallocate(std.oc* __unnamed000, sbyte** _Ptr)
	{
	}

	/// <summary>
	/// Copies the pointer stored at h into the location _Ptr refers to.
	/// </summary>
	internal unsafe static void CopyBytePointer(std.oc* __unnamed000, sbyte** _Ptr, sbyte** h)
	{
		*(long*)_Ptr = *(long*)h;
	}

	internal unsafe static void* AllocateBytesAlt(ulong _Bytes)
	{
		if (_Bytes < 4096)
		{
			if (_Bytes != 0L)
			{
				return @new(_Bytes);
			}
			return null;
		}
		return cwr(_Bytes);
	}

	internal unsafe static std.ny._Bxty* IdentityBxty(std.ny._Bxty* h)
	{
		return h;
	}

	internal unsafe static std.oc* IdentityAllocator(std.oc* _Arg)
	{
		return _Arg;
	}

	internal unsafe static sbyte** IdentityByteHandleAlt(sbyte** _Arg)
	{
		return _Arg;
	}

	internal unsafe static void ReleaseTextRef(IMcTextRef* h)
	{
	}

	internal unsafe static void ReleaseTextConverter(IMcTextConverter* h)
	{
	}

	internal unsafe static int ConverterSplitAnsi(McNetTextConverter* h, OpaqueSpanR* Result, sbyte* lpszDelimiter)
	{
		return -2147467263;
	}

	internal unsafe static int ConverterSplitWide(McNetTextConverter* h, OpaqueSpanS* Result, char* lpszDelimiter)
	{
		return -2147467263;
	}

	internal unsafe static int ConverterFindAnsi(McNetTextConverter* h, sbyte* strTextToFind, int nFromPos, [MarshalAs(UnmanagedType.U1)] bool fMatchCase, [MarshalAs(UnmanagedType.U1)] bool fPattern)
	{
		return -2147467263;
	}

	internal unsafe static int ConverterFindWide(McNetTextConverter* h, char* strTextToFind, int nFromPos, [MarshalAs(UnmanagedType.U1)] bool fMatchCase, [MarshalAs(UnmanagedType.U1)] bool fPattern)
	{
		return -2147467263;
	}

	internal unsafe static int ConverterSetEffect(McNetTextConverter* h, uint dwEffect, int nValue, [MarshalAs(UnmanagedType.U1)] bool fReverse)
	{
		return -2147467263;
	}

	internal unsafe static int ConverterGetEffect(McNetTextConverter* h, uint dwEffect)
	{
		return -2147467263;
	}

	internal unsafe static int ConverterSetHypertext(McNetTextConverter* h, char* swzHypertext)
	{
		return -2147467263;
	}

	internal unsafe static int ConverterSetRichEdit(McNetTextConverter* h, HWND__* hRichEdit)
	{
		return -2147467263;
	}

	internal unsafe static int ConverterClear(McNetTextConverter* h)
	{
		return -2147467263;
	}

	internal unsafe static int ConverterSetNotify(McNetTextConverter* h, int fNotify)
	{
		return -2147467263;
	}

	/// <summary>
	/// Same rules as SetRichTextToHandle, with EmbeddedObject targets. The slot must already hold a
	/// live handle from AllocEmbeddedObjectHandle.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static fz* SetEmbeddedObjectHandle(fz* h, EmbeddedObject t)
	{
		IntPtr ptr = new IntPtr(*(long*)h);
		GCHandle gCHandle = GCHandle.FromIntPtr(ptr);
		gCHandle.Target = t;
		return h;
	}

	/// <summary>
	/// Frees the handle and then zeroes the slot, as FreeRichTextHandle does, so any later use of
	/// the slot throws.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void FreeEmbeddedObjectHandle(fz* h)
	{
		IntPtr ptr = new IntPtr(*(long*)h);
		GCHandle gCHandle = GCHandle.FromIntPtr(ptr);
		gCHandle.Free();
		*(long*)h = 0L;
	}

	/// <summary>
	/// Same as AllocRichTextHandle: a fresh handle with no target replaces the slot's previous
	/// contents.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static fz* AllocEmbeddedObjectHandle(fz* h)
	{
		IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc(null));
		*(long*)h = (long)intPtr.ToPointer();
		return h;
	}

	/// <summary>
	/// Calls dhd, then frees 8 bytes with delete when bit 0 of A_0 is set. Unlike DeleteBoundBlock
	/// there is no bit-2 branch, so A_0 = 1 and A_0 = 5 behave the same.
	/// </summary>
	internal unsafe static void* DeleteTextRefHandle(OpaqueRefI* h, uint A_0)
	{
		dhd(h);
		if ((A_0 & 1) != 0)
		{
			delete(h, 8uL);
		}
		return h;
	}

	/// <summary>
	/// Bit 1 of the native options, stored in bzj.
	/// </summary>
	internal static void InitArrOptionJ()
	{
		bzj = ((uint)_eds_GetArrOptions() >>> 1 & 1) != 0;
	}

	/// <summary>
	/// Bit 0 of the native options, stored in cac.
	/// </summary>
	internal static void InitArrOptionK()
	{
		cac = ((uint)_eds_GetArrOptions() & 1) != 0;
	}

	/// <summary>
	/// Bit 2 of the native options, stored in cae.
	/// </summary>
	internal static void InitArrOptionL()
	{
		cae = ((uint)_eds_GetArrOptions() >>> 2 & 1) != 0;
	}

	/// <summary>
	/// Builds one exception that carries both the failure that stopped the load and the one raised
	/// while recovering from it. The method always throws.
	/// </summary>
	internal static void ThrowNestedLoadFailure(Exception innerException, Exception nestedException)
	{
		throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	internal static void ThrowLoadFailure(string errorMessage)
	{
		throw new ModuleLoadException(errorMessage);
	}

	internal static void ThrowLoadFailureWithInner(string errorMessage, Exception innerException)
	{
		throw new ModuleLoadException(errorMessage, innerException);
	}

	/// <summary>
	/// Adds handler to the module uninitializer's handler list. FailLoadOnUnloadRegistration uses
	/// it to attach OnAppDomainUnload.
	/// </summary>
	internal static void RegisterUninitializer(EventHandler handler)
	{
		ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	/// <summary>
	/// True for any __scrt_native_dllmain_reason above 1, and false for 0 or 1.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool __scrt_is_safe_for_managed_code()
	{
		int num = ((__scrt_native_dllmain_reason > 1u) ? 1 : 0);
		return (byte)num != 0;
	}

	[SecuritySafeCritical]
	internal unsafe static int KeepCookieAlive(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// True in either of two cases: daj() holds and cdo is false, or dak() holds, cdu is false and
	/// native startup is still not_initialized. Because || short-circuits, dak() is called only
	/// when the first case fails.
	/// </summary>
	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ShouldRunExitHandlers()
	{
		int num;
		if ((daj() && !cdo) || (dak() && !cdu && __scrt_current_native_startup_state == __scrt_native_startup_state.not_initialized))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		byte b = (byte)num;
		return (uint)b != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool GetExitCompleteFlag()
	{
		return cdm;
	}

	/// <summary>
	/// Each Reset method writes its field's starting value and touches nothing else. cdp, cdo, cdu
	/// and the exit tables keep their values.
	/// </summary>
	internal static void ResetUnloadRegistrations()
	{
		UnloadRegistrations = 0;
	}

	internal static void ResetExitCallbackFlag()
	{
		ExitCallbackFlag = 0;
	}

	internal static void ResetIsInitialized()
	{
		IsInitialized = false;
	}

	internal static void ResetShutdownProgress()
	{
		ShutdownProgress = Progress.NotStarted;
	}

	internal static void ResetStartupProgress()
	{
		StartupProgress = Progress.NotStarted;
	}

	internal static void ResetLoadProgress()
	{
		LoadProgress = Progress.NotStarted;
	}

	internal static void ResetUnloadProgress()
	{
		UnloadProgress = Progress.NotStarted;
	}

	/// <summary>
	/// Records the default-appdomain failure text in the message slot at h before calling dan. A
	/// later GetLoadErrorMessage on this slot, such as the one in LoadModuleOrThrow's catch, then
	/// describes this step.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static void FailLoadOnDefaultAppDomain(LanguageSupport* h)
	{
		SetLoadErrorMessage((abr*)h, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		dan();
	}

	/// <summary>
	/// Sets the registration failure text before attaching OnAppDomainUnload, so a read of the slot
	/// after a failure in RegisterUninitializer reports this step.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void FailLoadOnUnloadRegistration(LanguageSupport* h)
	{
		SetLoadErrorMessage((abr*)h, "The C++ module failed to load during registration for the unload events.\n");
		RegisterUninitializer(OnAppDomainUnload);
	}

	/// <summary>
	/// Runs _app_exit_callback with no arguments. OnAppDomainUnload and ReleaseLoadLockOnFailure
	/// both go through here.
	/// </summary>
	[SecurityCritical]
	internal static void RunAppExitCallback()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs _exit_callback and clears cdo. Only when cdr is set does it also call _cexit, return
	/// native startup state to not_initialized and clear cdr, in that order, so the state change
	/// comes after the runtime exit work. cdu is cleared in every case, and the result is always 0.
	/// </summary>
	[SecurityCritical]
	internal unsafe static int RunExitCleanup(void* cookie)
	{
		_exit_callback();
		cdo = false;
		if (cdr)
		{
			_cexit();
			__scrt_current_native_startup_state = __scrt_native_startup_state.not_initialized;
			cdr = false;
		}
		cdu = false;
		return 0;
	}

	/// <summary>
	/// Acts only when UnloadRegistrations is nonzero and this call is the one that changes
	/// ExitCallbackFlag from 0 to 1. A second unload event, or a concurrent one, does nothing.
	/// </summary>
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[PrePrepareMethod]
	internal static void OnAppDomainUnload(object A_0, EventArgs A_1)
	{
		if (UnloadRegistrations != 0 && Interlocked.Exchange(ref ExitCallbackFlag, 1) == 0)
		{
			// cdp is decremented before the app exit callback. dbe runs after the callback, and
			// only when this decrement brought cdp to 0. With cdp at 2 the callback runs and dbe
			// does not.
			bool b = Interlocked.Decrement(ref cdp) == 0;
			RunAppExitCallback();
			if (b)
			{
				dbe();
			}
		}
	}

	/// <summary>
	/// Undoes the cdp increment from LoadModuleOrThrow with the same decrement, callback and dbe
	/// steps as OnAppDomainUnload, but without the UnloadRegistrations or ExitCallbackFlag gate.
	/// Any exception from those steps is wrapped together with innerException. The bare catch
	/// handles thrown objects that do not derive from Exception and passes null as the nested
	/// exception.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void ReleaseLoadLockOnFailure(LanguageSupport* h, Exception innerException)
	{
		try
		{
			bool b = Interlocked.Decrement(ref cdp) == 0;
			RunAppExitCallback();
			if (b)
			{
				dbe();
			}
		}
		catch (Exception ex)
		{
			ThrowNestedLoadFailure(innerException, ex);
		}
		catch
		{
			ThrowNestedLoadFailure(innerException, null);
		}
	}

	/// <summary>
	/// Allocates the GCHandle slot that holds the load-error message, in the first 8 bytes at h. It
	/// must run before SetLoadErrorMessage or GetLoadErrorMessage touch h, and
	/// FreeLanguageSupportHandle releases it.
	/// </summary>
	[SecurityCritical]
	internal unsafe static LanguageSupport* CreateLanguageSupportHandle(LanguageSupport* h)
	{
		AllocErrorMessageHandle((abr*)h);
		return h;
	}

	/// <summary>
	/// Releases the message handle and zeroes its slot, so the load-error message can no longer be
	/// read through h.
	/// </summary>
	[SecurityCritical]
	internal unsafe static void FreeLanguageSupportHandle(LanguageSupport* h)
	{
		FreeErrorMessageHandle((abr*)h);
	}

	/// <summary>
	/// Sets a generic failure message, counts this load in cdp, then calls dbb. On any failure it
	/// rolls the count back only if the increment happened. It then throws ModuleLoadException
	/// carrying the message currently in the slot, which later steps may have replaced with more
	/// specific text.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void LoadModuleOrThrow(LanguageSupport* h)
	{
		bool flag = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetLoadErrorMessage((abr*)h, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			// The work sits in the finally of an empty try so that the increment and flag = true
			// happen together. A finally block is not interrupted by a thread abort, so the catch
			// never sees a counted load with flag still false.
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref cdp);
				flag = true;
			}
			dbb(h);
		}
		catch (Exception ex)
		{
			if (flag)
			{
				ReleaseLoadLockOnFailure(h, ex);
			}
			ThrowLoadFailureWithInner(GetLoadErrorMessage((abr*)h), ex);
		}
		catch
		{
			if (flag)
			{
				ReleaseLoadLockOnFailure(h, null);
			}
			ThrowLoadFailureWithInner(GetLoadErrorMessage((abr*)h), null);
		}
	}

	/// <summary>
	/// Reads the GCHandle in the first 8 bytes at h and returns its Target as a string. The result
	/// is null until SetLoadErrorMessage has run.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static string GetLoadErrorMessage(abr* h)
	{
		IntPtr ptr = new IntPtr(*(long*)h);
		GCHandle gCHandle = GCHandle.FromIntPtr(ptr);
		return (string)gCHandle.Target;
	}

	/// <summary>
	/// Replaces the Target of the existing handle and creates no new one.
	/// CreateLanguageSupportHandle or AllocErrorMessageHandle must have run on h first.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static abr* SetLoadErrorMessage(abr* h, string t)
	{
		IntPtr ptr = new IntPtr(*(long*)h);
		GCHandle gCHandle = GCHandle.FromIntPtr(ptr);
		gCHandle.Target = t;
		return h;
	}

	/// <summary>
	/// Frees the handle and then zeroes the slot, as the other slot helpers do, so a later Get or
	/// Set on h throws.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeErrorMessageHandle(abr* h)
	{
		IntPtr ptr = new IntPtr(*(long*)h);
		GCHandle gCHandle = GCHandle.FromIntPtr(ptr);
		gCHandle.Free();
		*(long*)h = 0L;
	}

	/// <summary>
	/// Stores a new handle with no target in the slot, overwriting any earlier handle value without
	/// freeing it.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static abr* AllocErrorMessageHandle(abr* h)
	{
		IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc(null));
		*(long*)h = (long)intPtr.ToPointer();
		return h;
	}

	/// <summary>
	/// Widens count to a 64-bit count and forwards to the overload that takes ulong, so both forms
	/// end in the same routine.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	internal unsafe static void __ehvec_dtor(void* ptr, ulong size, int count, delegate*<void*, void> destructor)
	{
		__ehvec_dtor(ptr, size, (ulong)count, destructor);
	}

	/// <summary>
	/// When ManagedValueHandle is set, this rebuilds a GCHandle from it and returns that GCHandle
	/// boxed as a ValueType, not the handle's Target. A caller that wants the object must unbox the
	/// handle and read Target. A null field returns null.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static ValueType GetManagedValue()
	{
		if (ManagedValueHandle != null)
		{
			IntPtr ptr = new IntPtr(ManagedValueHandle);
			return (ValueType)GCHandle.FromIntPtr(ptr);
		}
		return null;
	}

	/// <summary>
	/// Clears ManagedValueHandle before passing value to dbr. After this, GetManagedValue returns
	/// null until the field is set again.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void SetManagedValue(object value)
	{
		ManagedValueHandle = null;
		dbr(value);
	}

	/// <summary>
	/// True when dbs returns a non-null value. TryEnterManagedLock and TryExitManagedLock use it as
	/// their guard.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasManagedValue()
	{
		int num;
		if (dbs() == null)
		{
			num = 0;
		}
		else
		{
			num = 1;
		}
		byte b = (byte)num;
		return (uint)b != 0;
	}

	/// <summary>
	/// Creates a new lock object through SetManagedValue only when none exists, and resets
	/// LockDepth to 0 at that moment; it then counts this call. Two calls in a row starting from no
	/// object leave LockDepth at 2. Each call needs a matching DecrementLockDepth or
	/// ReleaseManagedLockDepth.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void EnsureManagedValue()
	{
		if (!HasManagedValue())
		{
			SetManagedValue(new object());
			LockDepth = 0;
		}
		LockDepth++;
	}

	/// <summary>
	/// dbt runs only when the count drops to exactly 0, which is when the last EnsureManagedValue
	/// call has been matched.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void DecrementLockDepth()
	{
		LockDepth = LockDepth - 1;
		if (LockDepth == 0)
		{
			dbt();
		}
	}

	/// <summary>
	/// Calls Monitor.Enter on the object from dbs. If dbs returns null, Monitor throws
	/// ArgumentNullException; TryEnterManagedLock avoids this by checking first.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void EnterManagedLock()
	{
		Monitor.Enter(dbs());
	}

	/// <summary>
	/// Must run on the thread that entered the lock. Otherwise Monitor.Exit throws
	/// SynchronizationLockException.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void ExitManagedLock()
	{
		Monitor.Exit(dbs());
	}

	/// <summary>
	/// Enters the lock only if a lock object exists, and reports whether it did, so the caller
	/// knows whether a matching exit is needed.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryEnterManagedLock()
	{
		bool result = false;
		if (HasManagedValue())
		{
			EnterManagedLock();
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Exits only when a lock object exists. It still requires the current thread to hold the lock,
	/// since ExitManagedLock calls Monitor.Exit.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryExitManagedLock()
	{
		bool result = false;
		if (HasManagedValue())
		{
			ExitManagedLock();
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Makes sure a lock object exists, which also raises LockDepth by one, and then confirms it.
	/// The exit-table setup methods need a true result before they allocate.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnsureAndCheckManagedValue()
	{
		EnsureManagedValue();
		return HasManagedValue();
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void ReleaseManagedLockDepth()
	{
		DecrementLockDepth();
	}

	/// <summary>
	/// Allocates 256 bytes of unmanaged memory for 32 eight-byte function pointers and stores the
	/// encoded address in both cfv and cfz, so the table starts empty; it records 32 in cfw.
	/// Returns 1 after setup, and 0 when no lock object could be confirmed, in which case nothing
	/// is allocated. The block comes from AllocHGlobal, so after DecodePointer its matching release
	/// is FreeHGlobal.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static int _initatexit_m()
	{
		bool flag = true;
		int result = 0;
		if (EnsureAndCheckManagedValue() == flag)
		{
			cfv = (delegate*<void>*)EncodePointer(Marshal.AllocHGlobal(256).ToPointer());
			cfz = cfv;
			cfw = 32uL;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Does the same setup for the app-domain fields, but returns 1 whether or not the table was
	/// set up.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static int _initatexit_app_domain()
	{
		bool flag = true;
		if (EnsureAndCheckManagedValue() == flag)
		{
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(Marshal.AllocHGlobal(256).ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32uL;
		}
		return 1;
	}

	/// <summary>
	/// typeof(ThisModule).Module is the module that defines ThisModule. ResolveMethodPointer looks
	/// up its tokens in that module.
	/// </summary>
	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// Treats the pointer's value as a metadata token of this module; the cast to int means only
	/// the low 32 bits count. It resolves that token to a method handle and returns the method's
	/// native entry point as a function pointer. A value that is not a method token in this module
	/// makes the runtime throw.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		RuntimeMethodHandle methodHandle = GetThisModuleHandle().ResolveMethodHandle((int)methodToken);
		IntPtr functionPointer = methodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}
}
