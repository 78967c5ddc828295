/*
 * Low-level helpers bridge native memory layouts and managed code in a single static class.
 * Several routines copy single bits of `_eds_GetArrOptions` into static flags, and many others
 * read or swap the first pointer-sized word of a native object. A group of routines stores managed
 * objects in native memory through `GCHandle` slots, which must be allocated before their target
 * is set or read and freed once afterwards. The rest handles COM error codes, size-based
 * allocation, and module load and unload bookkeeping, which uses a shared counter, a once-only
 * guard, a reference-counted lock object and fixed-size exit lists.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Windows.Forms;

using g;

using ModuleLoadException = g.ModuleLoadException;

#pragma warning disable 1591

unsafe internal partial class Module1
{
    /// <summary>
    /// Allocates a `GCHandle` with a null target and writes its `IntPtr` into the first 8 bytes at
    /// `_Ptr`, so later target reads and writes on the same slot have a live handle to use.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static px* hwt(px* _Ptr)
    {
        *(IntPtr*)_Ptr = (IntPtr)GCHandle.Alloc(null);
        return _Ptr;
    }

    /// <summary>
    /// Takes bit 1 of the options value. With options 6 (binary 110), the flag becomes true.
    /// </summary>
    internal static void hwu()
    {
        eio = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    /// <summary>
    /// Takes bit 0 by masking the low byte with 1. With options 6 (binary 110), the flag becomes
    /// false.
    /// </summary>
    internal static void hwv()
    {
        ejy = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    /// <summary>
    /// Takes bit 2. With options 6 (binary 110), the flag becomes true.
    /// </summary>
    internal static void hwx()
    {
        ekl = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hwy()
    {
        eky = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hwz()
    {
        eld = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hxb()
    {
        elr = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static IMcEntity* hxd(ld* a)
    {
        return *(IMcEntity**)a;
    }

    internal static IMcEntity* hxe(ld* a)
    {
        return *(IMcEntity**)a;
    }

    /// <summary>
    /// Hands the stored pointer to `hxi` and then clears the slot, so the same pointer is not
    /// passed on a second time through this object.
    /// </summary>
    internal static void hxf(ld* a)
    {
        hxi(*(IMcEntity**)a);
        *(IMcEntity**)a = null;
    }

    /// <summary>
    /// Starts `_Left` as null and copies the pointer from `lp` only when `hxj` accepts it, so a
    /// rejected source leaves `_Left` empty instead of sharing the pointer.
    /// </summary>
    internal static ld* hxg(ld* _Left, ld* lp)
    {
        *(IMcEntity**)_Left = null;
        if (hxj(*(IMcEntity**)lp))
        {
            *(IMcEntity**)_Left = *(IMcEntity**)lp;
        }
        return _Left;
    }

    internal static IMcDbEntity* hxh(fe* a)
    {
        return *(IMcDbEntity**)a;
    }

    internal static void hxk()
    {
        elt = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hxl()
    {
        enf = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hxn()
    {
        ens = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    /// <summary>
    /// Runs the cleanup in `jqe` first and frees the memory only when bit 0 of `__flags` is set.
    /// With flags 0, the object is cleaned up but its storage is kept; with flags 1, it is also
    /// deleted, and 9 is passed as the size.
    /// </summary>
    internal static void* iad(McFEVRefKeyData* _This, uint __flags)
    {
        jqe(_This);
        if ((__flags & 1) != 0)
        {
            delete(_This, 9ul);
        }
        return _This;
    }

    /// <summary>
    /// Same pattern as `iad`: `hkh` always runs, and deletion with size 136 happens only when bit 0
    /// of `__flags` is set.
    /// </summary>
    internal static void* iaf(mcsComplexWorkID* _This, uint __flags)
    {
        hkh(_This);
        if ((__flags & 1) != 0)
        {
            delete(_This, 136ul);
        }
        return _This;
    }

    /// <summary>
    /// Calls `hcs` with the arguments 0 and -1 before calling `iam`, both on the same object.
    /// </summary>
    internal static void iak(fv* a)
    {
        hcs(a, 0L, -1L);
        iam(a);
    }

    internal static void ian()
    {
        eok = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static mcsWorkID* iau(mcsWorkID* objref)
    {
        return objref;
    }

    internal static void iaz()
    {
        evd = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void ibb()
    {
        evq = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    /// <summary>
    /// Passes the object to `ici` with 10 and true, then returns the same pointer so the call can
    /// be chained.
    /// </summary>
    internal static mcsWId2WIdMap* ibc(mcsWId2WIdMap* __unnamed000)
    {
        ici((fo*)__unnamed000, 10L, true);
        return __unnamed000;
    }

    internal static void ibd(mcsWId2WIdMap* _This)
    {
        icj((fo*)_This);
    }

    /// <summary>
    /// Reads the handle stored in the slot and casts its target to `WeakReference`. The slot must
    /// hold a handle allocated by `ibt` and not yet freed by `ibs`.
    /// </summary>
    [SecuritySafeCritical]
    internal static WeakReference ibq(qg* a)
    {
        IntPtr value = new IntPtr(*(long*)a);
        GCHandle gCHandle = (GCHandle)(value);
        return (WeakReference)(gCHandle.Target);
    }

    /// <summary>
    /// Replaces the target of the existing handle and keeps the handle value unchanged, so the slot
    /// needs no rewrite.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static qg* ibr(qg* _Ptr, WeakReference t)
    {
        IntPtr value = new IntPtr(*(long*)_Ptr);
        GCHandle gCHandle = (GCHandle)(value);
        gCHandle.Target = t;
        return _Ptr;
    }

    /// <summary>
    /// Frees the handle and zeroes the slot. The slot must not be read again until `ibt` allocates
    /// a new handle.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ibs(qg* a)
    {
        IntPtr value = new IntPtr(*(long*)a);
        GCHandle gCHandle = (GCHandle)(value);
        gCHandle.Free();
        *(long*)a = 0L;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static qg* ibt(qg* _Ptr)
    {
        *(IntPtr*)_Ptr = (IntPtr)GCHandle.Alloc(null);
        return _Ptr;
    }

    internal static bool* icc(qh* a)
    {
        return *(bool**)a;
    }

    internal static int* icd(er* a)
    {
        return *(int**)a;
    }

    internal static void icq()
    {
        exa = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    /// <summary>
    /// Dereferences `gtu` and returns the pointer stored there, without checking it.
    /// </summary>
    internal static MtStreamIdsWatcher* ict()
    {
        return *(MtStreamIdsWatcher**)gtu;
    }

    internal static mcsWorkID** idd(mcsWorkID** objref)
    {
        return objref;
    }

    internal static byte* idk(md* a)
    {
        return *(byte**)a;
    }

    internal static bool* lhi(qh* a)
    {
        return *(bool**)a;
    }

    internal static void idy(ft* a)
    {
        idv(a, 0L, -1L);
        idw(a);
    }

    internal static mcsWorkID* idz(mcsWorkID* objref)
    {
        return objref;
    }

    internal static void iea()
    {
        eym = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void iec()
    {
        eyz = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void igs(nj* a)
    {
        ihc((qk*)a);
    }

    internal static uint* igu(nj* a, mapidx* mi)
    {
        return ihe((qk*)a, mi);
    }

    internal static uint** ihn(ql* a)
    {
        return *(uint***)a;
    }

    internal static _nulltype** ihp(fu* a)
    {
        return *(_nulltype***)a;
    }

    internal static void ihs(ql* a)
    {
        ihr(a, 0L, -1L);
        ihx(a);
    }

    internal static McFEVRefKeyData** iht(McFEVRefKeyData** objref)
    {
        return objref;
    }

    internal static uint* ihu(uint* objref)
    {
        return objref;
    }

    internal static void iid()
    {
        fbx = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void iik(fu* a)
    {
        iii(a, 0L, -1L);
        iij(a);
    }

    internal static _nulltype* iim(_nulltype* objref)
    {
        return objref;
    }

    internal static void iin()
    {
        fin = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void iip()
    {
        fja = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    /// <summary>
    /// Placement form: returns `_Where` unchanged and ignores `_Size`, so no memory is allocated.
    /// </summary>
    internal static void* @new(ulong _Size, void* _Where)
    {
        return _Where;
    }

    internal static long iiq()
    {
        return long.MaxValue;
    }

    internal static void iiv(std.exception_ptr* a)
    {
        __ExceptionPtrDestroy(a);
    }

    /// <summary>
    /// Copies `_Rhs` into `_Left` through `__ExceptionPtrCopy` and returns `_Left` for chaining.
    /// </summary>
    internal static std.exception_ptr* iiw(std.exception_ptr* _Left, std.exception_ptr* _Rhs)
    {
        __ExceptionPtrCopy(_Left, _Rhs);
        return _Left;
    }

    internal static void iiy(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    internal static void iiz(std._Container_base0* _This)
    {
    }

    /// <summary>
    /// The source `A_0` is ignored. The new object starts with a zeroed first word instead of
    /// sharing the source's pointer.
    /// </summary>
    internal static std._Container_base12* ija(std._Container_base12* _Left, std._Container_base12* A_0)
    {
        *(long*)_Left = 0L;
        return _Left;
    }

    /// <summary>
    /// Copies the parent's first pointer-sized word into the iterator only when a parent is given.
    /// A null parent leaves the iterator untouched.
    /// </summary>
    internal static void ijd(std._Iterator_base12* __unnamed000, std._Container_base12* _Parent)
    {
        if (_Parent != null)
        {
            ((nuint*)__unnamed000)[0] = ((nuint*)_Parent)[0];
        }
    }

    internal static ulong ije(ulong _Count)
    {
        return _Count;
    }

    internal static void* ijf(ulong _Bytes)
    {
        return @new(_Bytes);
    }

    /// <summary>
    /// Zero, and any input whose signed value is negative, are returned unchanged. Any other value
    /// keeps its low 16 bits and gains the 0x80070000 prefix, so 5 becomes 0x80070005, which is
    /// negative as an `int`.
    /// </summary>
    internal static int HRESULT_FROM_WIN32(uint x)
    {
        uint result = (((int)x <= 0) ? x : ((x & 0x0000FFFF) | 2147942400u));
        return (int)result;
    }

    /// <summary>
    /// Only negative codes are raised through `_com_issue_error`; zero and positive codes return
    /// normally.
    /// </summary>
    internal static void ijj(int hr)
    {
        if (hr < 0)
        {
            _com_issue_error((hr));
        }
    }

    /// <summary>
    /// Initialises the destination before copying, so `VariantCopy` writes into an empty variant. A
    /// negative copy result is raised through `_com_issue_error` instead of being returned.
    /// </summary>
    internal static _variant_t* ijn(_variant_t* _Left, _variant_t* varSrc)
    {
        VariantInit((tagVARIANT*)(_Left));
        int num = VariantCopy((tagVARIANT*)(_Left), (tagVARIANT*)(varSrc));
        if (num < 0)
        {
            _com_issue_error(num);
        }

        return _Left;
    }

    internal static std.ri* ijr(std.ri* _Left, std.ri* A_0)
    {
        return _Left;
    }

    internal static void ikf()
    {
        fwa = _eds_GetMcsAssertInRelease();
    }

    /// <summary>
    /// Raises the given code and flags with no exception arguments: a count of 0 and a null array.
    /// </summary>
    internal static void ikg(uint dwExceptionCode, uint dwExceptionFlags)
    {
        RaiseException(dwExceptionCode, dwExceptionFlags, 0u, null);
    }

    internal static ATL.CAtlException* ikh(ATL.CAtlException* _This, int hr)
    {
        *(int*)(_This) = hr;
        return _This;
    }

    internal static void ikk(ATL.CComCriticalSection* _This)
    {
    }

    /// <summary>
    /// Returns 0 when `jqr` succeeds. When `jqr` returns 0, the value from `GetLastError` is mapped
    /// the same way as in `HRESULT_FROM_WIN32`, so error 8 gives 0x80070008.
    /// </summary>
    internal static int ikl(ATL.CComCriticalSection* _This)
    {
        int num = 0;
        if (jqr((_RTL_CRITICAL_SECTION*)(_This), 0u, 0u) == 0)
        {
            uint lastError = GetLastError();
            num = (((int)lastError <= 0) ? ((int)lastError) : ((int)((int)lastError & 65535) | -2147024896));
        }

        return num;
    }

    /// <summary>
    /// Deletes the critical section and reports 0 whatever the outcome.
    /// </summary>
    internal static int ikm(ATL.CComCriticalSection* _This)
    {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)(_This));
        return 0;
    }

    /// <summary>
    /// A null string gives null. Otherwise a new string is allocated with the byte length read from
    /// the source, so the copy owns separate memory.
    /// </summary>
    internal static char* iks(ATL.CComBSTR* _This)
    {
        ulong num = *(ulong*)_This;
        if (num == 0)
        {
            return null;
        }
        if (num != 0)
        {
            return SysAllocStringByteLen(*(char**)_This, SysStringByteLen(num));
        }
        return SysAllocStringByteLen(null, 0u);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ikt(ATL.CComBSTR* _This)
    {
        return *(char**)_This == null;
    }

    internal static int imb(ATL.CComVariant* _This, tagVARIANT* pSrc)
    {
        return VariantCopy((tagVARIANT*)(_This), pSrc);
    }

    /// <summary>
    /// Move: takes the value from `h`, zeroes `h` so that only `_This` holds it, and returns
    /// `_This`.
    /// </summary>
    internal static ATL.CHandle* imd(ATL.CHandle* _This, ATL.CHandle* h)
    {
        nint value = ((nint*)h)[0];
        ((nint*)h)[0] = 0;
        *(nint*)_This = value;
        return _This;
    }

    internal static void ime(ATL.CHandle* _This, void* h)
    {
        *(ulong*)_This = (ulong)h;
    }

    /// <summary>
    /// Detach: returns the stored value and zeroes the field, handing ownership to the caller.
    /// </summary>
    internal static void* imf(ATL.CHandle* _This)
    {
        nint result = *(nint*)_This;
        *(nint*)_This = 0;
        return (void*)result;
    }

    internal static ATL.CAtlReleaseManagedClassFactories* imp(ATL.CAtlReleaseManagedClassFactories* _This)
    {
        return _This;
    }

    /// <summary>
    /// Registers `ims` through `_atexit_m`, so it joins the exit list set up by `_initatexit_m`.
    /// </summary>
    internal static void imr()
    {
        _atexit_m((delegate*<void>)(&ims));
    }

    internal static void imy()
    {
        fqu = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void imz()
    {
        gef = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void ina()
    {
        gax = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void inb()
    {
        fzc = fse;
    }

    internal static void inc()
    {
        fwf = fox;
    }

    internal static void inp(std.vj* _This)
    {
    }

    internal static void inq(std.vo* _This)
    {
    }

    internal static void inr(std.vs* _This)
    {
    }

    internal static void inu(std.vs._Bxty* p)
    {
    }

    internal static std.vv* iny(std.vv* _This, std.vv* _Al)
    {
        return _This;
    }

    internal static std.vs* inz(std.vj* _Ptr)
    {
        return (std.vs*)_Ptr;
    }

    internal static std.vs* lhj(std.vj* _Ptr)
    {
        return (std.vs*)_Ptr;
    }

    internal static std.vv* ioa(std.vj* _Ptr)
    {
        return (std.vv*)_Ptr;
    }

    internal static std.vv* lhk(std.vj* _Ptr)
    {
        return (std.vv*)_Ptr;
    }

    internal static void iob(std.vj* _Ptr)
    {
    }

    internal static ulong iod(std.rf* _This)
    {
        return long.MaxValue;
    }

    /// <summary>
    /// Returns the pointer to the larger value; on a tie it returns `_Left`. With 3 and 7 it
    /// returns `_Right`, and with 4 and 4 it returns `_Left`.
    /// </summary>
    internal static ulong* ioe(ulong* _Left, ulong* _Right)
    {
        ulong* result = (*_Left >= *_Right) ? _Left : _Right;
        return result;
    }

    internal static sbyte* iog(std.vv* _This, ulong _Count)
    {
        if (_Count >= 4096)
        {
            return (sbyte*)ipx((_Count));
        }
        if (_Count != 0)
        {
            return (sbyte*)@new(_Count);
        }
        return null;
    }

    internal static std.vs* ioi(std.vo* _Ptr)
    {
        return (std.vs*)_Ptr;
    }

    internal static std.vs* lhl(std.vo* _Ptr)
    {
        return (std.vs*)_Ptr;
    }

    internal static std.vv* ioj(std.vo* _Ptr)
    {
        return (std.vv*)_Ptr;
    }

    internal static std.vv* lhm(std.vo* _Ptr)
    {
        return (std.vv*)_Ptr;
    }

    internal static ulong iok(std.vv* A_0)
    {
        return ulong.MaxValue;
    }

    /// <summary>
    /// Returns the pointer to the smaller value; on a tie it returns `_Left`. With 7 and 3 it
    /// returns `_Right`, and with 4 and 4 it returns `_Left`.
    /// </summary>
    internal static ulong* iol(ulong* _Left, ulong* _Right)
    {
        ulong* result = (*_Right >= *_Left) ? _Left : _Right;
        return result;
    }

    internal static ATL.wh* iom(ATL.wh* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static ATL.wj* ion(ATL.wj* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static ATL.wl* ioo(ATL.wl* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static ATL.wn* iop(ATL.wn* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static ATL.wp* ioq(ATL.wp* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static ATL.wr* ior(ATL.wr* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static ATL.wt* ios(ATL.wt* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static ATL.wv* iot(ATL.wv* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static ATL.wx* iou(ATL.wx* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static ATL.wz* iov(ATL.wz* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static ATL.xb* iow(ATL.xb* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static ATL.xd* iox(ATL.xd* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static ATL.xf* ioy(ATL.xf* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static ATL.xh* ioz(ATL.xh* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static ATL.xj* ipa(ATL.xj* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static ATL.xl* ipb(ATL.xl* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static ATL.xn* ipc(ATL.xn* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static ATL.xp* ipd(ATL.xp* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static ATL.xr* ipe(ATL.xr* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static ATL.xt* ipf(ATL.xt* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static ATL.xv* ipg(ATL.xv* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static ATL.xx* iph(ATL.xx* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static ATL.ya* ipi(ATL.ya* _This, char* pszCategoryName)
    {
        return _This;
    }

    internal static void ipj(ATL.sv* _This)
    {
        ing(_This);
    }

    internal static sbyte* ipk(sbyte* _Ptr)
    {
        return _Ptr;
    }

    internal static sbyte** ipm(sbyte** _Val)
    {
        return _Val;
    }

    internal static void ipn(std.vv* __unnamed000, sbyte** _Ptr)
    {
    }

    /// <summary>
    /// Copies the 8-byte value at `a` into `_Ptr`. The allocator argument is not used.
    /// </summary>
    internal static void ipo(std.vv* __unnamed000, sbyte** _Ptr, sbyte** a)
    {
        *(long*)_Ptr = *(long*)a;
    }

    internal static void* ipp(ulong _Bytes)
    {
        if (_Bytes >= 4096)
        {
            return ipx((_Bytes));
        }
        if (_Bytes != 0)
        {
            return @new(_Bytes);
        }
        return null;
    }

    internal static std.vs._Bxty* ipt(std.vs._Bxty* p)
    {
        return p;
    }

    internal static std.vv* ipu(std.vv* _Arg)
    {
        return _Arg;
    }

    internal static sbyte** ipw(sbyte** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Raised when the cleanup after a failed load itself throws, so the caller sees both the first
    /// failure and the cleanup failure.
    /// </summary>
    internal static void ipy(Exception innerException, Exception nestedException)
    {
        throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ipz(string errorMessage)
    {
        throw new ModuleLoadException(errorMessage);
    }

    internal static void ipz(string errorMessage, Exception innerException)
    {
        throw new ModuleLoadException(errorMessage, innerException);
    }

    /// <summary>
    /// Adds the handler to the module uninitializer's list of handlers run on unload.
    /// </summary>
    internal static void iqa(EventHandler handler)
    {
        ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// Returns false for reason values 0 and 1 and true for any value above 1.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        if (__scrt_native_dllmain_reason > 1)
        {
            return true;
        }

        return false;
    }

    [SecuritySafeCritical]
    internal static int iqe(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// `&amp;&amp;` binds tighter than `||`: the result is true when `iqf` holds and `gpw` is
    /// clear, or when `iqg` holds, `gqc` is clear and the native startup state is still
    /// uninitialized.
    /// </summary>
    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool iqh()
    {
        if (iqf() && !gpw || iqg() && !gqc && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized)
        {
            return true;
        }

        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool iqi()
    {
        return gpu;
    }

    internal static void iqk()
    {
        gpy = 0;
    }

    internal static void iql()
    {
        gpp = 0;
    }

    internal static void iqm()
    {
        gqa = false;
    }

    internal static void iqn()
    {
        gqb = Progress.None;
    }

    internal static void iqo()
    {
        gpr = Progress.None;
    }

    internal static void iqp()
    {
        gqd = Progress.None;
    }

    internal static void iqq()
    {
        gpt = Progress.None;
    }

    /// <summary>
    /// Stores the failure message in `data` before calling `iqj`, so a failure inside `iqj` is
    /// reported with this text.
    /// </summary>
    [SecuritySafeCritical]
    internal static void iqs(LanguageSupport* data)
    {
        irh((adr*)data, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        iqj();
    }

    /// <summary>
    /// Sets the unload-registration message before registering `irb`, so a failure in registration
    /// reports this step.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void iqw(LanguageSupport* data)
    {
        irh((adr*)data, "The C++ module failed to load during registration for the unload events.\n");
        iqa(irb);
    }

    [SecurityCritical]
    internal static void iqy()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs the exit callback and clears `gpw`. Only when `gpz` is set does it also run `_cexit`,
    /// reset the native startup state and clear `gpz`. It then clears `gqc` and returns 0.
    /// </summary>
    [SecurityCritical]
    internal static int iqz(void* cookie)
    {
        _exit_callback();
        gpw = false;
        if (gpz)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            gpz = false;
        }
        gqc = false;
        return 0;
    }

    /// <summary>
    /// Runs only while `gpy` is non-zero, and the exchange on `gpp` lets just the first caller
    /// through, even if the event fires again or on several threads. The decrement result is
    /// captured before `iqy` runs, and `ira` is called only when this call brought `gpx` to zero.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [PrePrepareMethod]
    internal static void irb(object sender, EventArgs e)
    {
        if (gpy != 0 && Interlocked.Exchange(ref gpp, 1) == 0)
        {
            bool num = Interlocked.Decrement(ref gpx) == 0;
            iqy();
            if (num)
            {
                ira();
            }
        }
    }

    /// <summary>
    /// Undoes the increment made in `irf` and runs the same exit callback and final step as `irb`.
    /// Any exception raised during this cleanup is rethrown together with the original failure.
    /// </summary>
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    internal static void irc(LanguageSupport* data, Exception innerException)
    {
        try
        {
            int num = Interlocked.Decrement(ref gpx);
            iqy();
            if (num == 0)
            {
                ira();
            }
        }
        catch (Exception nestedException)
        {
            ipy(innerException, nestedException);
        }
        catch
        {
            ipy(innerException, null);
        }
    }

    /// <summary>
    /// Allocates the message handle in `data`; `ire` frees it.
    /// </summary>
    [SecurityCritical]
    internal static LanguageSupport* ird(LanguageSupport* _Ptr)
    {
        irj((adr*)_Ptr);
        return _Ptr;
    }

    [SecurityCritical]
    internal static void ire(LanguageSupport* _Ptr)
    {
        iri((adr*)_Ptr);
    }

    /// <summary>
    /// The increment of `gpx` and the setting of `flag` sit in a `finally` inside a constrained
    /// region so they happen together. The catch blocks therefore call `irc` only when the counter
    /// was actually raised. If `irh` fails first, `flag` stays false and `gpx` is left alone.
    /// </summary>
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)][DebuggerStepThrough]
    internal static void irf(LanguageSupport* data)
    {
        bool flag = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            irh((adr*)data, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref gpx);
                flag = true;
            }
            iqx(data);
        }
        catch (Exception innerException)
        {
            if (flag)
            {
                irc(data, innerException);
            }
            // Uses the message currently held in `data`, which later steps may have replaced via
            // `irh`, as the text of the thrown `ModuleLoadException`.
            ipz(irg((adr*)data), innerException);
        }
        catch
        {
            if (flag)
            {
                irc(data, null);
            }
            ipz(irg((adr*)data), null);
        }
    }

    /// <summary>
    /// Reads the handle stored in the first 8 bytes and casts its target to string. A freed or
    /// zeroed slot must not be passed.
    /// </summary>
    [SecuritySafeCritical]
    internal static string irg(adr* a)
    {
        IntPtr value = new IntPtr(*(long*)a);
        GCHandle gCHandle = (GCHandle)(value);
        return (string)(gCHandle.Target);
    }

    /// <summary>
    /// Changes only the handle's target. The handle value in the slot stays the same.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static adr* irh(adr* _Ptr, string t)
    {
        IntPtr value = new IntPtr(*(long*)_Ptr);
        GCHandle gCHandle = (GCHandle)(value);
        gCHandle.Target = t;
        return _Ptr;
    }

    /// <summary>
    /// Frees the handle and writes 0 back, so the slot no longer refers to the freed handle.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void iri(adr* a)
    {
        IntPtr value = new IntPtr(*(long*)a);
        GCHandle gCHandle = (GCHandle)(value);
        gCHandle.Free();
        *(long*)a = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static adr* irj(adr* _Ptr)
    {
        *(IntPtr*)_Ptr = (IntPtr)GCHandle.Alloc(null);
        return _Ptr;
    }

    /// <summary>
    /// Widens the `int` count to `ulong` and forwards to the `ulong` overload.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    internal static void __ehvec_dtor(void* ptr, ulong size, int count, delegate*<void*, void> destructor)
    {
        __ehvec_dtor(ptr, size, (ulong)count, destructor);
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void __ehvec_ctor(void* ptr, ulong size, int count, delegate*<void*, void> constructor, delegate*<void*, void> destructor)
    {
        __ehvec_ctor(ptr, size, (ulong)count, constructor, destructor);
    }

    /// <summary>
    /// When `gsh` is set, wraps it as a `GCHandle` and boxes it; otherwise returns null.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static ValueType irl()
    {
        if (gsh != null)
        {
            IntPtr ptr = new IntPtr(gsh);
            return (ValueType)(GCHandle.FromIntPtr(ptr));
        }
        return null;
    }

    /// <summary>
    /// Clears `gsh` before handing the new value to `irn`.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void irm(object value)
    {
        gsh = null;
        irn(value);
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool irq()
    {
        return iro() != null;
    }

    /// <summary>
    /// Creates the lock object only when none exists, and restarts the count at 0 in that case.
    /// Each call then adds one, so the first call leaves `gsi` at 1.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void irr()
    {
        if (!irq())
        {
            irm(new object());
            gsi = 0;
        }
        gsi++;
    }

    /// <summary>
    /// Each call removes one use. `irp` runs when the count reaches zero, so calls must pair with
    /// `irr`.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void irs()
    {
        gsi--;
        if (gsi == 0)
        {
            irp();
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void irt()
    {
        Monitor.Enter(iro());
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void iru()
    {
        Monitor.Exit(iro());
    }

    /// <summary>
    /// Enters the monitor only when a lock object exists, and reports whether it did, so the caller
    /// knows whether to call `irw` later.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool irv()
    {
        bool result = false;
        if (irq())
        {
            irt();
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Exits the monitor only when a lock object exists, and reports whether it did.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool irw()
    {
        bool result = false;
        if (irq())
        {
            iru();
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Adds a use of the lock object, creating it if needed, and then reports whether it exists.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool irx()
    {
        irr();
        return irq();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void iry()
    {
        irs();
    }

    /// <summary>
    /// Allocates 256 bytes for the exit list and stores the encoded pointer as both the start and
    /// the current end, which marks the list as empty. The capacity is 256 / 8 = 32 entries.
    /// Returns 1 on setup and 0 when `irx` reports no lock object.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static int _initatexit_m()
    {
        int result = 0;
        if (irx() == true)
        {
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            gsf = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
            gsj = gsf;
            gsg = 256 / sizeof(long);
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Same setup as `_initatexit_m` for the app-domain list, but it returns 1 even when `irx`
    /// reports no lock object.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static int _initatexit_app_domain()
    {
        if (irx() == true)
        {
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 256 / sizeof(long);
        }
        return 1;
    }

    [DebuggerStepThrough]
    internal static ModuleHandle irz()
    {
        return (typeof(ThisModule).Module).ModuleHandle;
    }

    /// <summary>
    /// Treats the function pointer's value as a method token, resolves it against this module and
    /// returns the resulting native entry point.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static delegate*<void*> isa(delegate*<void*> methodToken)
    {
        IntPtr functionPointer = irz().ResolveMethodHandle((int)(nint)methodToken).GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}

/// <summary>
/// An 8-byte native value whose two static members forward to `Module1`: `jri` passes two instances
/// to `hdf` and `jrj` passes one to `jhk`.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct McsStringW
{
    private long _Ptr;

    public static unsafe void jri(McsStringW* p0, McsStringW* p1)
    {
        Module1.hdf(p0, p1);
    }

    public static unsafe void jrj(McsStringW* p0)
    {
        Module1.jhk(p0);
    }
}

/// <summary>
/// Same shape as `McsStringW`: `jrl` forwards a pair to `jqv` and `jrm` forwards one instance to
/// `jqw`.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct McsStringA
{
    private long _Ptr;

    public static unsafe void jrl(McsStringA* p0, McsStringA* p1)
    {
        Module1.jqv(p0, p1);
    }

    public static unsafe void jrm(McsStringA* p0)
    {
        Module1.jqw(p0);
    }
}

#pragma warning restore 1591
