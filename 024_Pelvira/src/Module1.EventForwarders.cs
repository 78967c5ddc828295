/*
 * Links native handle structs to managed objects and forwards native events into managed code.
 * Each handle struct keeps a GCHandle in its first 8 bytes, and each family follows the same
 * order: Alloc creates a handle with a null target, Set fills it, Get or Read returns it, and Free
 * releases it and zeroes the slot. The McEventRedirector callbacks pass each event to a
 * GlobalEvents method and report success to the native caller. Other helpers manage the 24-byte
 * BSTR data block held by BstrWrapper, build native COM objects, read option bits into static
 * flags, and drain finalizable objects on quit.
 */
using System;
using System.Runtime.InteropServices;
using Pelvira.DatabaseServices;

partial class Module1
{

/// <summary>
/// Reads the slot as a GCHandle and casts its target. A zero slot makes the GCHandle conversion
/// throw InvalidOperationException. A target of another type throws InvalidCastException. A null
/// target is returned as null.
/// </summary>
[System.Security.SecuritySafeCritical()]
internal static unsafe Pelvira.Symbols.INetTTRichEditControl GetRichEditControl(RichEditControlHandle* a)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    return (Pelvira.Symbols.INetTTRichEditControl)v1.Target;
}

/// <summary>
/// Uses the same slot and conversion as GetRichEditControl, so the same exceptions apply.
/// </summary>
[System.Security.SecuritySafeCritical()]
internal static unsafe Pelvira.Symbols.INetTTRichEditControl ReadRichEditControl(RichEditControlHandle* a)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    return (Pelvira.Symbols.INetTTRichEditControl)v1.Target;
}

/// <summary>
/// Writes a new Normal GCHandle with a null target into the slot. Any earlier slot value is
/// overwritten without being freed, so pair each Alloc with exactly one Free. Returns a so the call
/// can be chained.
/// </summary>
[System.Diagnostics.DebuggerStepThrough()]
[System.Security.SecuritySafeCritical()]
internal static unsafe CallbackHandle* AllocCallbackHandle(CallbackHandle* a)
{
    System.IntPtr v = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
    (*((long*)a)) = (long)v.ToPointer();
    return a;
}

/// <summary>
/// Frees the handle and then zeroes the slot. After this, a Get, Set or second Free sees zero, and
/// the GCHandle conversion throws instead of touching a released handle.
/// </summary>
[System.Diagnostics.DebuggerStepThrough()]
[System.Security.SecurityCritical()]
internal static unsafe void FreeCallbackHandle(CallbackHandle* a)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    v1.Free();
    (*((long*)a)) = ((long)0);
}

/// <summary>
/// Needs a slot filled by AllocCallbackHandle. Because the handle is Normal, it keeps t alive until
/// the target is replaced or the handle is freed.
/// </summary>
[System.Diagnostics.DebuggerStepThrough()]
[System.Security.SecurityCritical()]
internal static unsafe CallbackHandle* SetCallbackTarget(CallbackHandle* a, Pelvira.Symbols.McTTRichEditControlCallback t)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    v1.Target = t;
    return a;
}

/// <summary>
/// Returns null until SetCallbackTarget has stored a callback in the handle.
/// </summary>
[System.Security.SecuritySafeCritical()]
internal static unsafe Pelvira.Symbols.McTTRichEditControlCallback GetCallbackTarget(CallbackHandle* a)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    return (Pelvira.Symbols.McTTRichEditControlCallback)v1.Target;
}

/// <summary>
/// The notebook family below follows the same Alloc, Set, Get and Free order on its own slot.
/// </summary>
[System.Diagnostics.DebuggerStepThrough()]
[System.Security.SecuritySafeCritical()]
internal static unsafe NotebookHandle* AllocNotebookHandle(NotebookHandle* a)
{
    System.IntPtr v = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
    (*((long*)a)) = (long)v.ToPointer();
    return a;
}

[System.Diagnostics.DebuggerStepThrough()]
[System.Security.SecurityCritical()]
internal static unsafe void FreeNotebookHandle(NotebookHandle* a)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    v1.Free();
    (*((long*)a)) = ((long)0);
}

[System.Diagnostics.DebuggerStepThrough()]
[System.Security.SecurityCritical()]
internal static unsafe NotebookHandle* SetNotebookTarget(NotebookHandle* a, Pelvira.DataServices.INetNotebook t)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    v1.Target = t;
    return a;
}

[System.Security.SecuritySafeCritical()]
internal static unsafe Pelvira.DataServices.INetNotebook GetNotebookTarget(NotebookHandle* a)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    return (Pelvira.DataServices.INetNotebook)v1.Target;
}

/// <summary>
/// Does the same as GetNotebookTarget on the same slot.
/// </summary>
[System.Security.SecuritySafeCritical()]
internal static unsafe Pelvira.DataServices.INetNotebook ReadNotebookTarget(NotebookHandle* a)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    return (Pelvira.DataServices.INetNotebook)v1.Target;
}

/// <summary>
/// Handles in the notebook service family are created with a null target and must be freed with
/// FreeNetNotebookServiceHandle.
/// </summary>
[System.Diagnostics.DebuggerStepThrough()]
[System.Security.SecuritySafeCritical()]
internal static unsafe NetNotebookServiceHandle* AllocNetNotebookServiceHandle(NetNotebookServiceHandle* a)
{
    System.IntPtr v = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
    (*((long*)a)) = (long)v.ToPointer();
    return a;
}

[System.Diagnostics.DebuggerStepThrough()]
[System.Security.SecurityCritical()]
internal static unsafe void FreeNetNotebookServiceHandle(NetNotebookServiceHandle* a)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    v1.Free();
    (*((long*)a)) = ((long)0);
}

[System.Diagnostics.DebuggerStepThrough()]
[System.Security.SecurityCritical()]
internal static unsafe NetNotebookServiceHandle* SetNetNotebookServiceTarget(NetNotebookServiceHandle* a, Pelvira.DataServices.McNetNotebookService t)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    v1.Target = t;
    return a;
}

[System.Security.SecuritySafeCritical()]
internal static unsafe Pelvira.DataServices.McNetNotebookService GetNetNotebookServiceTarget(NetNotebookServiceHandle* a)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    return (Pelvira.DataServices.McNetNotebookService)v1.Target;
}

[System.Security.SecuritySafeCritical()]
internal static unsafe Pelvira.DataServices.McNetNotebookService ReadNetNotebookServiceTarget(NetNotebookServiceHandle* a)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    return (Pelvira.DataServices.McNetNotebookService)v1.Target;
}

/// <summary>
/// The table control family repeats the slot protocol for INetNotebookTableControl targets.
/// </summary>
[System.Diagnostics.DebuggerStepThrough()]
[System.Security.SecuritySafeCritical()]
internal static unsafe TableControlHandle* AllocTableControlHandle(TableControlHandle* a)
{
    System.IntPtr v = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
    (*((long*)a)) = (long)v.ToPointer();
    return a;
}

[System.Diagnostics.DebuggerStepThrough()]
[System.Security.SecurityCritical()]
internal static unsafe void FreeTableControlHandle(TableControlHandle* a)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    v1.Free();
    (*((long*)a)) = ((long)0);
}

[System.Diagnostics.DebuggerStepThrough()]
[System.Security.SecurityCritical()]
internal static unsafe TableControlHandle* SetTableControlTarget(TableControlHandle* a, Pelvira.DataServices.INetNotebookTableControl t)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    v1.Target = t;
    return a;
}

[System.Security.SecuritySafeCritical()]
internal static unsafe Pelvira.DataServices.INetNotebookTableControl GetTableControlTarget(TableControlHandle* a)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    return (Pelvira.DataServices.INetNotebookTableControl)v1.Target;
}

[System.Security.SecuritySafeCritical()]
internal static unsafe Pelvira.DataServices.INetNotebookTableControl ReadTableControlTarget(TableControlHandle* a)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    return (Pelvira.DataServices.INetNotebookTableControl)v1.Target;
}

/// <summary>
/// The table service family repeats the slot protocol for McNetNotebookTableService targets.
/// </summary>
[System.Diagnostics.DebuggerStepThrough()]
[System.Security.SecuritySafeCritical()]
internal static unsafe TableServiceHandle* AllocTableServiceHandle(TableServiceHandle* a)
{
    System.IntPtr v = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
    (*((long*)a)) = (long)v.ToPointer();
    return a;
}

[System.Diagnostics.DebuggerStepThrough()]
[System.Security.SecurityCritical()]
internal static unsafe void FreeTableServiceHandle(TableServiceHandle* a)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    v1.Free();
    (*((long*)a)) = ((long)0);
}

[System.Diagnostics.DebuggerStepThrough()]
[System.Security.SecurityCritical()]
internal static unsafe TableServiceHandle* SetTableServiceTarget(TableServiceHandle* a, Pelvira.DataServices.McNetNotebookTableService t)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    v1.Target = t;
    return a;
}

[System.Security.SecuritySafeCritical()]
internal static unsafe Pelvira.DataServices.McNetNotebookTableService GetTableServiceTarget(TableServiceHandle* a)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    return (Pelvira.DataServices.McNetNotebookTableService)v1.Target;
}

[System.Security.SecuritySafeCritical()]
internal static unsafe Pelvira.DataServices.McNetNotebookTableService ReadTableServiceTarget(TableServiceHandle* a)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    return (Pelvira.DataServices.McNetNotebookTableService)v1.Target;
}

/// <summary>
/// A null native pointer gives null rather than a wrapper around a null pointer, so callers can
/// test the result directly.
/// </summary>
internal static unsafe Pelvira.DatabaseServices.McUndoPoint WrapUndoPoint(IMcUndoPoint* v)
{
    Pelvira.DatabaseServices.McUndoPoint v1;
    if (v != null)
    {
        v1 = new Pelvira.DatabaseServices.McUndoPoint(v);
    }
    else
    {
        v1 = null;
    }
    return v1;
}

/// <summary>
/// Views both rows as NativeRecord02 and passes them to vlr. Returns the destination so assignments
/// can be chained.
/// </summary>
[System.Runtime.CompilerServices.SpecialName()]
internal static unsafe CheckRow* AssignCheckRow(CheckRow* a, CheckRow* b)
{
    vlr(((NativeRecord02*)a), ((NativeRecord02*)b));
    return a;
}

/// <summary>
/// Works like AssignCheckRow but hands the pair to vlt.
/// </summary>
internal static unsafe CheckRow* CopyCheckRow(CheckRow* a, CheckRow* b)
{
    vlt(((NativeRecord02*)a), ((NativeRecord02*)b));
    return a;
}

/// <summary>
/// Always runs qhx on the row. Bit 0 of b decides whether the storage is also released. For
/// example, b = 1 cleans up and frees, while b = 0 only cleans up. Returns the original pointer
/// either way.
/// </summary>
internal static unsafe void* DeleteCheckRow(CheckRow* a, uint b)
{
    qhx(a);
    if ((b & ((uint)1)) != ((uint)0))
    {
        Module1.delete(((void*)a));
    }
    return a;
}

/// <summary>
/// Same bit-0 rule as DeleteCheckRow, with qgc as the cleanup step.
/// </summary>
internal static unsafe void* DeleteTableInfo(McNotebookTableInfo* a, uint b)
{
    qgc(a);
    if ((b & ((uint)1)) != ((uint)0))
    {
        Module1.delete(((void*)a));
    }
    return a;
}

/// <summary>
/// Any negative hr goes to _com_issue_error. Zero and positive codes, such as hr = 1, return
/// normally.
/// </summary>
internal static void ThrowIfFailed(int hr)
{
    if (hr < ((int)0))
    {
        _com_issue_error(hr);
    }
}

/// <summary>
/// If s is the pointer the wrapper already holds, nothing changes. Otherwise, including when s is
/// null, the old data is released and a new block is built from s.
/// </summary>
internal static unsafe BstrWrapper* SetBstrFromChars(BstrWrapper* a, char* s)
{
    if ((((s == null)) || (((char*)GetBstrChars(a)) != s)))
    {
        ReleaseBstr(a);
        BstrWrapper.Data_t* v;
        // Allocates a 24-byte block and builds it with qtz. The v2 flag is set only after qtz
        // returns, so if qtz throws, the finally block frees the raw block. On success the wrapper
        // takes ownership.
        BstrWrapper.Data_t* v1 = ((BstrWrapper.Data_t*)AllocBytes(((ulong)24)));
        bool v2 = false;
        try
        {
            if (v1 != null)
            {
                v = qtz(v1, s);
            }
            else
            {
                v = null;
            }
            v2 = true;
        }
        finally
        {
            if (!v2)
            {
                Module1.delete(((void*)v1));
            }
        }
        (*((long*)a)) = ((long)v);
        // A null result is stored as zero in the slot before the error is raised, so the wrapper
        // is left empty rather than holding released data.
        if (v == null)
        {
            _com_issue_error(unchecked((int)2147942414));
        }
    }
    return a;
}

/// <summary>
/// An empty slot yields a null char pointer. Otherwise the char pointer is the first field of the
/// Data_t block, read through CastBstrData.
/// </summary>
internal static unsafe char* GetBstrChars(BstrWrapper* a)
{
    ulong v = ((ulong)(*((long*)a)));
    long v1;
    if (v != ((ulong)0))
    {
        v1 = (*((long*)CastBstrData(((BstrWrapper.Data_t*)v))));
    }
    else
    {
        v1 = ((long)0);
    }
    return ((char*)v1);
}

/// <summary>
/// VariantClear releases whatever the variant holds.
/// </summary>
internal static unsafe void ClearVariant(_variant_t* a)
{
    VariantClear(((tagVARIANT*)a));
}

/// <summary>
/// VariantInit marks the variant as empty. Returns a for chaining.
/// </summary>
internal static unsafe _variant_t* InitVariant(_variant_t* a)
{
    VariantInit(((tagVARIANT*)a));
    return a;
}

internal static unsafe void FreeBstrData(BstrWrapper.Data_t* a)
{
    qts(a);
}

/// <summary>
/// Frees the block's contents through FreeBstrData, then follows the bit-0 rule to decide whether
/// to free the block itself.
/// </summary>
internal static unsafe void* DeleteBstrData(BstrWrapper.Data_t* a, uint b)
{
    FreeBstrData(a);
    if ((b & ((uint)1)) != ((uint)0))
    {
        Module1.delete(((void*)a));
    }
    return a;
}

/// <summary>
/// Only a non-zero slot is passed to qtv, and the slot is zeroed afterwards. A second call finds
/// zero and does nothing.
/// </summary>
internal static unsafe void ReleaseBstr(BstrWrapper* a)
{
    ulong v = ((ulong)(*((long*)a)));
    if (v != ((ulong)0))
    {
        qtv(((BstrWrapper.Data_t*)v));
        (*((long*)a)) = ((long)0);
    }
}

internal static unsafe void ResetBstr(BstrWrapper* a)
{
    ReleaseBstr(a);
}

/// <summary>
/// Every BSTR data block in this file is allocated through this call, so it is paired with
/// Module1.delete on failure paths.
/// </summary>
internal static unsafe void* AllocBytes(ulong sz)
{
    return Module1.@new(sz);
}

/// <summary>
/// Follows the same allocate, build and clean-up-on-throw steps as SetBstrFromChars, but does not
/// release earlier contents first. Any existing slot value is simply overwritten.
/// </summary>
internal static unsafe BstrWrapper* ConstructBstr(BstrWrapper* a, char* s)
{
    BstrWrapper.Data_t* v;
    BstrWrapper.Data_t* v1 = ((BstrWrapper.Data_t*)AllocBytes(((ulong)24)));
    bool v2 = false;
    try
    {
        if (v1 != null)
        {
            v = qtz(v1, s);
        }
        else
        {
            v = null;
        }
        v2 = true;
    }
    finally
    {
        if (!v2)
        {
            Module1.delete(((void*)v1));
        }
    }
    (*((long*)a)) = ((long)v);
    if (v == null)
    {
        _com_issue_error(unchecked((int)2147942414));
    }
    return a;
}

/// <summary>
/// The reinterpret cast relies on the char pointer being the first field of Data_t.
/// </summary>
internal static unsafe char** CastBstrData(BstrWrapper.Data_t* a)
{
    return ((char**)a);
}

/// <summary>
/// Follows the same steps and null rule as GetBstrChars.
/// </summary>
internal static unsafe char* ReadBstrChars(BstrWrapper* a)
{
    ulong v = ((ulong)(*((long*)a)));
    long v1;
    if (v != ((ulong)0))
    {
        v1 = (*((long*)CastBstrData(((BstrWrapper.Data_t*)v))));
    }
    else
    {
        v1 = ((long)0);
    }
    return ((char*)v1);
}

/// <summary>
/// These reset helpers each pass the handle to a single native routine: quc, que or qug.
/// </summary>
internal static unsafe void ResetAda(NativeSharedHandle* a)
{
    quc(a);
}

internal static unsafe void ResetAdb(ContextHandle* a)
{
    que(a);
}

internal static unsafe void ResetAcx(NativeValueHandle* a)
{
    qug(a);
}

/// <summary>
/// Returns the string manager from AfxGetStringManager unchanged.
/// </summary>
internal static unsafe ATL.IAtlStringMgr* GetStringManager()
{
    return AfxGetStringManager();
}

/// <summary>
/// Runs ugj on the variant, then uses the same bit-0 rule to decide whether to free it.
/// </summary>
internal static unsafe void* DeleteMcsVariant(MCSVariant* a, uint b)
{
    ugj(a);
    if ((b & ((uint)1)) != ((uint)0))
    {
        Module1.delete(((void*)a));
    }
    return a;
}

/// <summary>
/// fyv takes bit 1 of the options value. For options = 5 (binary 101), fyv is false.
/// </summary>
internal static void LoadFyvOption()
{
    fyv = ((((_eds_GetArrOptions() >> 1) & 1)) != 0);
}

/// <summary>
/// Casting to byte keeps the low 8 bits, and &amp; 1 then keeps bit 0. For options = 5, fzm is
/// true.
/// </summary>
internal static void LoadFzmOption()
{
    fzm = ((((byte)_eds_GetArrOptions()) & 1) != 0);
}

/// <summary>
/// fzo takes bit 2. For options = 5, fzo is true.
/// </summary>
internal static void LoadFzoOption()
{
    fzo = ((((_eds_GetArrOptions() >> 2) & 1)) != 0);
}

/// <summary>
/// Allocates 56 bytes with usk and constructs the object with qus. If qus throws,
/// ___CxxCallUnwindDelDtor releases the memory through uvh. The pointer is written to *ppObj even
/// when it is null, and the return value is always 0, so callers must check the pointer.
/// </summary>
internal static unsafe int CreateIMcDotNetObject(IMcObject** ppObj)
{
    CMcDotNetObject* v = ((CMcDotNetObject*)usk(((ulong)56)));
    bool v1 = false;
    CMcDotNetObject* v2;
    try
    {
        if (v != null)
        {
            v2 = qus(v);
        }
        else
        {
            v2 = null;
        }
        v1 = true;
    }
    finally
    {
        if (!v1)
        {
            ___CxxCallUnwindDelDtor(((delegate* <void*, void>)(&uvh)), ((void*)v));
        }
    }
    (*((long*)ppObj)) = ((long)v2);
    return 0;
}

/// <summary>
/// Same pattern as CreateIMcDotNetObject, with a 144-byte block built by rpl.
/// </summary>
internal static unsafe int CreateIMcRtfFilter(IMcObject** ppObj)
{
    CMcRtfFilter* v = ((CMcRtfFilter*)usk(((ulong)144)));
    bool v1 = false;
    CMcRtfFilter* v2;
    try
    {
        if (v != null)
        {
            v2 = rpl(v);
        }
        else
        {
            v2 = null;
        }
        v1 = true;
    }
    finally
    {
        if (!v1)
        {
            ___CxxCallUnwindDelDtor(((delegate* <void*, void>)(&uvh)), ((void*)v));
        }
    }
    (*((long*)ppObj)) = ((long)v2);
    return 0;
}

/// <summary>
/// Same pattern, with an 88-byte block built by roi.
/// </summary>
internal static unsafe int CreateIMcRtfWriter(IMcObject** ppObj)
{
    CMcRtfWriter* v = ((CMcRtfWriter*)usk(((ulong)88)));
    bool v1 = false;
    CMcRtfWriter* v2;
    try
    {
        if (v != null)
        {
            v2 = roi(v);
        }
        else
        {
            v2 = null;
        }
        v1 = true;
    }
    finally
    {
        if (!v1)
        {
            ___CxxCallUnwindDelDtor(((delegate* <void*, void>)(&uvh)), ((void*)v));
        }
    }
    (*((long*)ppObj)) = ((long)v2);
    return 0;
}

/// <summary>
/// Creates the slot that SetMethodTarget and GetMethodTarget later read. It holds a null target
/// until one of them sets it.
/// </summary>
[System.Diagnostics.DebuggerStepThrough()]
[System.Security.SecuritySafeCritical()]
internal static unsafe NativeValueHandle2* AllocFuHandle(NativeValueHandle2* a)
{
    System.IntPtr v = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
    (*((long*)a)) = (long)v.ToPointer();
    return a;
}

/// <summary>
/// gwm uses bit 0 and gwo uses bit 2 of the same options value, matching fzm and fzo.
/// </summary>
internal static void LoadGwmOption()
{
    gwm = ((((byte)_eds_GetArrOptions()) & 1) != 0);
}

internal static void LoadGwoOption()
{
    gwo = ((((_eds_GetArrOptions() >> 2) & 1)) != 0);
}

/// <summary>
/// Every redirector instance reports the fixed priority 500.
/// </summary>
internal static unsafe int GetRedirectorPriority(Pelvira.AplicationServices.McEventRedirector* a)
{
    return 500;
}

/// <summary>
/// fNew and fHidden are not passed on. Like the other forwarders, this returns 0 whatever the
/// managed handler does, and exceptions thrown by the handler are not caught here.
/// </summary>
internal static unsafe int OnDocumentOpened(Pelvira.AplicationServices.McEventRedirector* a, IMcDocument* pMcDoc, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool fNew, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool fHidden)
{
    Pelvira.AplicationServices.GlobalEvents.FireDocumentOpened(pMcDoc);
    return 0;
}

/// <summary>
/// fHidden is dropped, and only the document is passed to FireCloseDocument.
/// </summary>
internal static unsafe int OnDocumentClosing(Pelvira.AplicationServices.McEventRedirector* a, IMcDocument* pMcDoc, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool fHidden)
{
    Pelvira.AplicationServices.GlobalEvents.FireCloseDocument(pMcDoc);
    return 0;
}

internal static unsafe int OnDocumentActivated(Pelvira.AplicationServices.McEventRedirector* a, IMcDocument* pMcDoc)
{
    Pelvira.AplicationServices.GlobalEvents.FireActivateDocument(pMcDoc);
    return 0;
}

internal static unsafe int OnSheetActivated(Pelvira.AplicationServices.McEventRedirector* a, IMcDocument* pMcDoc)
{
    Pelvira.AplicationServices.GlobalEvents.FireActivateSheet(pMcDoc);
    return 0;
}

internal static unsafe int OnDocumentDeactivated(Pelvira.AplicationServices.McEventRedirector* a, IMcDocument* pMcDoc)
{
    Pelvira.AplicationServices.GlobalEvents.FireDeactivateDocument(pMcDoc);
    return 0;
}

/// <summary>
/// The save path is passed through as a raw char pointer without being copied.
/// </summary>
internal static unsafe int OnDocumentSaving(Pelvira.AplicationServices.McEventRedirector* a, IMcDocument* pMcDoc, char* strSavePath)
{
    Pelvira.AplicationServices.GlobalEvents.FireSaveDocument(pMcDoc, strSavePath);
    return 0;
}

/// <summary>
/// The single native callback is split by fBefore. true raises FireCommandStart and false raises
/// FireCommandEnded, both with the same command name.
/// </summary>
internal static unsafe int OnCommandEvent(Pelvira.AplicationServices.McEventRedirector* a, char* csCmdName, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool fBefore)
{
    if (fBefore)
    {
        Pelvira.AplicationServices.GlobalEvents.FireCommandStart(csCmdName);
    }
    else
    {
        Pelvira.AplicationServices.GlobalEvents.FireCommandEnded(csCmdName);
    }
    return 0;
}

internal static unsafe int OnPreselectObject(Pelvira.AplicationServices.McEventRedirector* a, mcsWorkID* id)
{
    Pelvira.AplicationServices.GlobalEvents.FirePreselectObject(id);
    return 0;
}

/// <summary>
/// The native array pointer is passed on unchanged. Its lifetime is limited to this call.
/// </summary>
internal static unsafe int OnSelectionChanged(Pelvira.AplicationServices.McEventRedirector* a, mcsWorkIDArray* selObjects)
{
    Pelvira.AplicationServices.GlobalEvents.FireSelectionChanged(selObjects);
    return 0;
}

internal static unsafe int OnRegenerate(Pelvira.AplicationServices.McEventRedirector* a)
{
    Pelvira.AplicationServices.GlobalEvents.FireRegenerate();
    return 0;
}

internal static unsafe int OnUndo(Pelvira.AplicationServices.McEventRedirector* a)
{
    Pelvira.AplicationServices.GlobalEvents.FireUndo();
    return 0;
}

internal static unsafe int OnRedo(Pelvira.AplicationServices.McEventRedirector* a)
{
    Pelvira.AplicationServices.GlobalEvents.FireRedo();
    return 0;
}

internal static unsafe int OnObjectAppended(Pelvira.AplicationServices.McEventRedirector* a, mcsWorkID* id)
{
    Pelvira.AplicationServices.GlobalEvents.FireObjectAppended(id);
    return 0;
}

internal static unsafe int OnObjectChanged(Pelvira.AplicationServices.McEventRedirector* a, mcsWorkID* id)
{
    Pelvira.AplicationServices.GlobalEvents.FireObjectChanged(id);
    return 0;
}

internal static unsafe int OnObjectErased(Pelvira.AplicationServices.McEventRedirector* a, mcsWorkID* id)
{
    Pelvira.AplicationServices.GlobalEvents.FireObjectErased(id);
    return 0;
}

internal static unsafe int OnResolvePath(Pelvira.AplicationServices.McEventRedirector* a, McsStringW* Value)
{
    Pelvira.AplicationServices.GlobalEvents.FireResolvePath(Value);
    return 0;
}

/// <summary>
/// Only the path is available after closing, so no document pointer is forwarded.
/// </summary>
internal static unsafe int OnDocumentClosed(Pelvira.AplicationServices.McEventRedirector* a, char* lpszPath)
{
    Pelvira.AplicationServices.GlobalEvents.FireDocumentClosed(lpszPath);
    return 0;
}

internal static unsafe int OnDocumentSaved(Pelvira.AplicationServices.McEventRedirector* a, IMcDocument* pMcDoc, char* strSaveTo)
{
    Pelvira.AplicationServices.GlobalEvents.FireDocumentSaved(pMcDoc, strSaveTo);
    return 0;
}

/// <summary>
/// Does nothing and returns a fixed failure code. After the unchecked cast this code is negative,
/// so the native side sees a failure.
/// </summary>
internal static unsafe int NotImplementedDocumentEvent(Pelvira.AplicationServices.McEventRedirector* a, IMcDocument* pMcDoc)
{
    return unchecked((int)2147500033);
}

/// <summary>
/// The quit subtype is ignored. Every quit triggers the full FreeGCMem drain.
/// </summary>
internal static unsafe int OnQuit(Pelvira.AplicationServices.McEventRedirector* a, McQuitEventSubTypeEnum type)
{
    FreeGCMem();
    return 0;
}

internal static unsafe int OnUpdateAll(Pelvira.AplicationServices.McEventRedirector* a)
{
    Pelvira.AplicationServices.GlobalEvents.FireUpdateAll();
    return 0;
}

/// <summary>
/// The document, parameter id and new value are passed on as native pointers.
/// </summary>
internal static unsafe int OnParamChanged(Pelvira.AplicationServices.McEventRedirector* a, IMcDocument* pMcDoc, McParamId* parId, MCSVariant* varNew)
{
    Pelvira.AplicationServices.GlobalEvents.FireParamChanged(pMcDoc, parId, varNew);
    return 0;
}

/// <summary>
/// Reinterprets the parameter as its variant view without converting it.
/// </summary>
internal static unsafe MCSVariant* AsVariant(McNativeParam* a)
{
    return ((MCSVariant*)a);
}

/// <summary>
/// The type from pgl selects the converter. Types 0 to 3 use ucp, 4 uses ucs, 5 to 8 and 11 to 12
/// use ucr, and 9 to 10 use ueq. For example, type 10 stores ueq(Value). Any other type leaves a
/// unchanged, but it is still returned.
/// </summary>
internal static unsafe MCSVariant* SetParamValue(McNativeParam* a, MCSVariant* Value)
{
    MeasureParamTypeEnum v = pgl(a);
    switch ((int)v)
    {
        case 0:
        case 1:
        case 2:
        case 3:
            uyj(((MCSVariant*)a), ucp(Value));
            break;
        case 4:
            uyj(((MCSVariant*)a), ucs(Value));
            break;
        case 5:
        case 6:
        case 7:
        case 8:
        case 11:
        case 12:
            uyj(((MCSVariant*)a), ucr(Value));
            break;
        case 9:
        case 10:
            uyj(((MCSVariant*)a), ueq(Value));
            break;
    }
    return ((MCSVariant*)a);
}

/// <summary>
/// The sink callbacks below decline with the same negative code and do nothing with their
/// arguments.
/// </summary>
internal static unsafe int HandleEntityHighlight(IMcCustomSink* a, EM_Entity* ent, bool* fHighlight)
{
    return unchecked((int)2147500033);
}

internal static unsafe int HandleEntityEvent(IMcCustomSink* a, EM_Entity* ent)
{
    return unchecked((int)2147500033);
}

internal static unsafe int HandleTypeFilter(IMcCustomSink* a, NativeRecord75* arrTypes)
{
    return unchecked((int)2147500033);
}

internal static unsafe int HandlePrompt(IMcCustomSink* a, McsStringW* sPrompt)
{
    return unchecked((int)2147500033);
}

/// <summary>
/// Reports no flags. ResetSink keeps no state to reset.
/// </summary>
internal static unsafe uint GetSinkFlags(IMcCustomSink* a)
{
    return ((uint)0);
}

internal static unsafe void ResetSink(IMcCustomSink* a)
{
}

/// <summary>
/// Uses the same ugj cleanup as DeleteMcsVariant, applied to the parameter's variant view.
/// </summary>
internal static unsafe void ClearNativeParam(McNativeParam* a)
{
    ugj(((MCSVariant*)a));
}

/// <summary>
/// voi and voj are applied to the same NativeRecord38 view, one when setting up and one when
/// tearing down.
/// </summary>
internal static unsafe McGripDataPtrArray* InitGripArray(McGripDataPtrArray* a)
{
    voi(((NativeRecord38*)a));
    return a;
}

internal static unsafe void FreeGripArray(McGripDataPtrArray* a)
{
    voj(((NativeRecord38*)a));
}

/// <summary>
/// Must be called on the thread whose id gDwMainThreadID is meant to record, because
/// GetCurrentThreadId returns the caller's id.
/// </summary>
internal static void CaptureMainThreadId()
{
    gDwMainThreadID = GetCurrentThreadId();
}

/// <summary>
/// Runs up to 10 rounds, counted from 0. Each round releases victims, collects, waits for
/// finalizers and collects again, because finalizers can free more objects. The loop stops early
/// once mcHasGCVictims returns false. The final release after the loop also covers victims left by
/// the last round, for example when all 10 rounds still found some.
/// </summary>
internal static void FreeGCMem()
{
    int cnt = 0;
    do
    {
        mcReleaseGCVictims();
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        if (!(mcHasGCVictims()))
        {
            break;
        }
        cnt = (cnt + 1);
    }
    while (cnt < 10);
    mcReleaseGCVictims();
}

/// <summary>
/// Installs implementations into two static Gate properties. It also uses reflection to set the
/// private static field "implementation" on DefaultUnitFormater. The field name must match exactly,
/// or GetField returns null and SetValue throws.
/// </summary>
internal static void alternateGates()
{
    Renlelia.BTGate.Gate = new Renlelia.BTGateImpl();
    Renlelia.Gate.IMGate.Gate = new Renlelia.IMGateImpl();
    typeof(Pelvira.Units.DefaultUnitFormater).GetField("implementation", (System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)).SetValue(null, new Pelvira.Units.McUnitFormater());
}

/// <summary>
/// A zero slot raises an error through _com_issue_error. Otherwise the stored value is returned as
/// an interface pointer without AddRef.
/// </summary>
internal static unsafe MSXML2.IXMLDOMNodeList* GetXmlNodeList(XmlNodeListHandle* a)
{
    ulong v = ((ulong)(*((long*)a)));
    if (v == ((ulong)0))
    {
        _com_issue_error(unchecked((int)2147500035));
    }
    return ((MSXML2.IXMLDOMNodeList*)v);
}

/// <summary>
/// The slot is zeroed first, so a failed qzy leaves it empty. A negative result raises an error
/// unless it equals the one code tested here. In that case the method returns normally, and the
/// slot holds whatever qzy left there.
/// </summary>
internal static unsafe XmlObjectHandle* CreateXmlObject(XmlObjectHandle* a, char* str, IUnknown* pOuter, uint dwClsContext)
{
    (*((long*)a)) = ((long)0);
    int v = qzy(a, str, pOuter, dwClsContext);
    if ((v < ((int)0)) && !((v == unchecked((int)2147500034))))
    {
        _com_issue_error(v);
    }
    return a;
}

/// <summary>
/// Same zero check as GetXmlNodeList.
/// </summary>
internal static unsafe MSXML2.IXMLDOMDocument* GetXmlDocument(XmlObjectHandle* a)
{
    ulong v = ((ulong)(*((long*)a)));
    if (v == ((ulong)0))
    {
        _com_issue_error(unchecked((int)2147500035));
    }
    return ((MSXML2.IXMLDOMDocument*)v);
}

[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
internal static unsafe bool HasValue(XmlObjectHandle* a)
{
    int v;
    if (((*((long*)a)) == ((long)0)))
    {
        v = 0;
    }
    else
    {
        v = 1;
    }
    return ((byte)v) != 0;
}

/// <summary>
/// Zeroes the slot without releasing what it held.
/// </summary>
internal static unsafe NativeValueHandle* ClearHandle(NativeValueHandle* a)
{
    (*((long*)a)) = ((long)0);
    return a;
}

/// <summary>
/// Reads the object held by r through GetObjectHandle and stores it as the target of a's handle, so
/// both handles then refer to the same object. a must already hold an allocated handle.
/// </summary>
internal static unsafe NativeBufferHandle* SetRefTarget(NativeBufferHandle* a, NativeBufferHandle* r)
{
    System.IntPtr v;
    object v1 = GetObjectHandle(r);
    v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v2 = (System.Runtime.InteropServices.GCHandle)v;
    v2.Target = v1;
    return a;
}

/// <summary>
/// Same as SetRefTarget, but copies a MethodInfo through GetMethodHandle.
/// </summary>
internal static unsafe NativeValueHandle2* SetMethodTarget(NativeValueHandle2* a, NativeValueHandle2* r)
{
    System.IntPtr v;
    System.Reflection.MethodInfo v1 = GetMethodHandle(r);
    v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v2 = (System.Runtime.InteropServices.GCHandle)v;
    v2.Target = v1;
    return a;
}

[System.Security.SecuritySafeCritical()]
internal static unsafe System.Reflection.MethodInfo GetMethodTarget(NativeValueHandle2* a)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    return (System.Reflection.MethodInfo)v1.Target;
}

/// <summary>
/// The jig family uses the same slot protocol, with CustomJig targets.
/// </summary>
[System.Diagnostics.DebuggerStepThrough()]
[System.Security.SecuritySafeCritical()]
internal static unsafe JigHandle* AllocMethodHandle(JigHandle* a)
{
    System.IntPtr v = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
    (*((long*)a)) = (long)v.ToPointer();
    return a;
}

[System.Diagnostics.DebuggerStepThrough()]
[System.Security.SecurityCritical()]
internal static unsafe void FreeMethodHandle(JigHandle* a)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    v1.Free();
    (*((long*)a)) = ((long)0);
}

[System.Diagnostics.DebuggerStepThrough()]
[System.Security.SecurityCritical()]
internal static unsafe JigHandle* SetJigTarget(JigHandle* a, Pelvira.NativeLineTypes.CustomJig t)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    v1.Target = t;
    return a;
}

[System.Security.SecuritySafeCritical()]
internal static unsafe Pelvira.NativeLineTypes.CustomJig GetJigTarget(JigHandle* a)
{
    nint v = new System.IntPtr((*((long*)a)));
    System.Runtime.InteropServices.GCHandle v1 = (System.Runtime.InteropServices.GCHandle)v;
    return (Pelvira.NativeLineTypes.CustomJig)v1.Target;
}

internal static unsafe _GUID* GetGuid()
{
    return raa();
}

[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
internal static unsafe bool IsNullHandle(int @null, NativeValueHandle* p)
{
    if (@null != ((int)0))
    {
        _com_issue_error(unchecked((int)2147500035));
    }
    return IsEmptyAcx(p, 0);
}

/// <summary>
/// The destination size is given to _itow_s as 10 characters. The result is the errno-style code
/// from _itow_s.
/// </summary>
internal static unsafe int IntToWide(int _Value, Native.IntBuffer* _Dest, int _Radix)
{
    return _itow_s(_Value, ((char*)_Dest), ((ulong)10), _Radix);
}

[System.Runtime.CompilerServices.SpecialName()]
internal static unsafe NativeSharedHandle* CopyResult(NativeSharedHandle* a, NativeSharedHandle* cp)
{
    (*((long*)a)) = (*((long*)cp));
    rbq(a);
    return a;
}

[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
internal static unsafe bool IsNotEmpty(NativeValueHandle* a, int @null)
{
    return ((byte)((Module1.IsEmptyAcx(a, @null) == false) ? 1 : 0)) != 0;
}

[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
internal static unsafe bool IsEmptyAcx(NativeValueHandle* a, int @null)
{
    if (@null != ((int)0))
    {
        _com_issue_error(unchecked((int)2147500035));
    }
    return ((byte)(((*((long*)a)) == ((long)0)) ? 1 : 0)) != 0;
}

/// <summary>
/// Clears the variant view, then uses the bit-0 rule to decide whether to free the parameter.
/// </summary>
internal static unsafe void* DeleteMcNativeParam(McNativeParam* a, uint b)
{
    ClearNativeParam(a);
    if ((b & ((uint)1)) != ((uint)0))
    {
        Module1.delete(((void*)a));
    }
    return a;
}

[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
internal static unsafe bool IsNotEmptyAda(NativeSharedHandle* a, int @null)
{
    return ((byte)((Module1.IsEmptyAda(a, @null) == false) ? 1 : 0)) != 0;
}

internal static unsafe _GUID* GetGuidPointer()
{
    return rap();
}

/// <summary>
/// qug runs on the old value before the new interface pointer is stored. The new pointer is stored
/// without AddRef.
/// </summary>
internal static unsafe void SetXmlElement(NativeValueHandle* a, MSXML2.IXMLDOMElement* pInterface)
{
    qug(a);
    (*((long*)a)) = ((long)pInterface);
}

/// <summary>
/// Same rules as IsEmptyAcx, applied to a NativeSharedHandle slot.
/// </summary>
[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
internal static unsafe bool IsEmptyAda(NativeSharedHandle* a, int @null)
{
    if (@null != ((int)0))
    {
        _com_issue_error(unchecked((int)2147500035));
    }
    return ((byte)(((*((long*)a)) == ((long)0)) ? 1 : 0)) != 0;
}

/// <summary>
/// Narrow-string overload of ConstructBstr. It passes the sbyte pointer to qtz and follows the same
/// allocation, cleanup and null handling.
/// </summary>
internal static unsafe BstrWrapper* ConstructBstr(BstrWrapper* a, sbyte* s)
{
    BstrWrapper.Data_t* v;
    BstrWrapper.Data_t* v1 = ((BstrWrapper.Data_t*)AllocBytes(((ulong)24)));
    bool v2 = false;
    try
    {
        if (v1 != null)
        {
            v = qtz(v1, s);
        }
        else
        {
            v = null;
        }
        v2 = true;
    }
    finally
    {
        if (!v2)
        {
            Module1.delete(((void*)v1));
        }
    }
    (*((long*)a)) = ((long)v);
    if (v == null)
    {
        _com_issue_error(unchecked((int)2147942414));
    }
    return a;
}

/// <summary>
/// The first field of the block is read as the string pointer. Zero gives a length of 0. Otherwise
/// SysStringLen returns the length in characters, not bytes.
/// </summary>
internal static unsafe uint GetBstrLength(BstrWrapper.Data_t* a)
{
    ulong v = ((ulong)(*((long*)a)));
    uint v1;
    if (v != ((ulong)0))
    {
        v1 = (SysStringLen(((char*)v)));
    }
    else
    {
        v1 = ((uint)0);
    }
    return v1;
}
}
