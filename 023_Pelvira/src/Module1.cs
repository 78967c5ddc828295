/*
 * Static helpers over native-layout structs, most of which read, write or zero the first 8 bytes
 * of a struct through pointer casts, treating it as one handle or pointer slot. The fa, fc, em and
 * fe structs share one handle pattern: an initializer zeroes the slot, a conditional copy takes a
 * source handle only when a check function accepts it, a release passes it to a releaser and
 * zeroes it, and a detach reads and zeroes it. Deleting-destructor helpers run a cleanup routine
 * and free a fixed-size block when flag bit 0 is set. Many one-line initializers cache bit 0, 1 or
 * 2 of _eds_GetArrOptions in static bools. MCSInit, MCSUnInit and initGeomExt create or tear down
 * process-wide native objects, and the other helpers convert colors, compare values and wrap
 * GCHandle-held resolve handlers.
 */
using Pelvira.Geometry;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
    /// <summary>
    /// Deleting destructor for a 32-byte McGeKnotVector: jgw runs first on the object, then the
    /// block is freed only when bit 0 of flags is set. The same pointer is returned either way, so
    /// after a call with bit 0 set it no longer refers to live memory.
    /// </summary>
    internal static unsafe void* gty(McGeKnotVector* a, uint flags)
    {
        jgw(a);
        if ((flags & 1u) != 0u)
        {
            delete((void*)a, 32ul);
        }
        return (void*)a;
    }

    /// <summary>
    /// Same destructor pattern for mcsObjGeomRef, whose block is 168 bytes; flags 0 runs jff only,
    /// flags 1 runs jff and then frees.
    /// </summary>
    internal static unsafe void* guk(mcsObjGeomRef* a, uint flags)
    {
        jff(a);
        if ((flags & 1u) != 0u)
        {
            delete((void*)a, 168ul);
        }
        return (void*)a;
    }

    /// <summary>
    /// With bit 0 set, bit 2 picks how memory is returned: flags 1 passes the pointer to jdb, while
    /// flags 5 deletes exactly 136 bytes. Flags 0 or 4 only run jcp and free nothing.
    /// </summary>
    internal static unsafe void* guo(mcsPline3dVertex* a, uint flags)
    {
        jcp(a);
        if ((flags & 1u) != 0u)
        {
            if ((flags & 4u) == 0u)
            {
                jdb((void*)a);
            }
            else
            {
                delete((void*)a, 136ul);
            }
        }
        return (void*)a;
    }

    /// <summary>
    /// Initializes the array in place through gwy on its ex view and returns the same pointer, so
    /// the call can be chained.
    /// </summary>
    internal static unsafe mcsPolylineArray* gup(mcsPolylineArray* a)
    {
        gwy((ex*)a);
        return a;
    }

    internal static unsafe void guq(mcsPolylineArray* a)
    {
        gwz((ex*)a);
    }

    /// <summary>
    /// Copies source into a through gxd on the ex views; the result is the destination pointer, not
    /// a new array.
    /// </summary>
    internal static unsafe mcsPolylineArray* guu(mcsPolylineArray* a, mcsPolylineArray* source)
    {
        gxd((ex*)a, (ex*)source);
        return a;
    }

    /// <summary>
    /// True when the 8-byte slot holds zero, meaning no Mc3dImage is attached.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool gvm(fa* a)
    {
        return *(long*)a == 0L;
    }

    internal static unsafe Mc3dImage* gvn(fa* a)
    {
        return *(Mc3dImage**)a;
    }

    /// <summary>
    /// Hands the stored value to gxe and then zeroes the slot, so a second call passes 0 to gxe.
    /// </summary>
    internal static unsafe void gvo(fa* a)
    {
        gxe(*(long*)a);
        *(long*)a = 0L;
    }

    /// <summary>
    /// Copy-construct: the target starts empty and takes the source value only when gxf accepts it.
    /// If gxf rejects it, a stays zero, so callers must check it with gvm.
    /// </summary>
    [SpecialName]
    internal static unsafe fa* gvp(fa* a, fa* lp)
    {
        *(long*)a = 0L;
        if (gxf(*(long*)lp))
        {
            *(long*)a = *(long*)lp;
        }
        return a;
    }

    /// <summary>
    /// Detach: returns the stored stream and zeroes the slot, so ownership moves to the caller and
    /// a later gvt on this slot has nothing to release.
    /// </summary>
    internal static unsafe IMcsStream* gvq(fc* a)
    {
        IMcsStream* stream = *(IMcsStream**)a;
        *(long*)a = 0L;
        return stream;
    }

    internal static unsafe IMcsStream* gvr(fc* a)
    {
        return *(IMcsStream**)a;
    }

    internal static unsafe IMcsStream* gvs(fc* a)
    {
        return *(IMcsStream**)a;
    }

    /// <summary>
    /// Releases through gxg and clears the slot; the clearing is what makes gvm-style emptiness
    /// checks (hfp for fc) report true afterwards.
    /// </summary>
    internal static unsafe void gvt(fc* a)
    {
        gxg(*(long*)a);
        *(long*)a = 0L;
    }

    /// <summary>
    /// Sets the slot to zero so the holder starts empty; it has to run before any gvt or hfp on
    /// fresh memory.
    /// </summary>
    internal static unsafe fc* gvu(fc* a)
    {
        *(long*)a = 0L;
        return a;
    }

    /// <summary>
    /// Passes the fixed range arguments 0 and -1 to gxo before gxp runs; the order is kept so gxo
    /// sees the array before gxp processes it.
    /// </summary>
    internal static unsafe void gwr(ez* a)
    {
        gxo(a, 0L, -1L);
        gxp(a);
    }

    /// <summary>
    /// Same two-step sequence as gwr, on the ex view: gxs with 0 and -1, then gxt.
    /// </summary>
    internal static unsafe void gxa(ex* a)
    {
        gxs(a, 0L, -1L);
        gxt(a);
    }

    /// <summary>
    /// Returns its argument unchanged; the similar pointer helpers below do the same for their own
    /// types.
    /// </summary>
    internal static unsafe int* gyk(int* objref)
    {
        return objref;
    }

    internal static unsafe double* gyl(double* objref)
    {
        return objref;
    }

    internal static unsafe McsEntityGeometry* gyq(McsEntityGeometry* objref)
    {
        return objref;
    }

    internal static unsafe mcsPline3d* gys(mcsPline3d* objref)
    {
        return objref;
    }

    /// <summary>
    /// Forwards to the wide-character Windows call, so the names and file path must be UTF-16,
    /// null-terminated strings.
    /// </summary>
    internal static unsafe uint GetPrivateProfileInt(char* lpAppName, char* lpKeyName, int nDefault, char* lpFileName)
    {
        return GetPrivateProfileIntW(lpAppName, lpKeyName, nDefault, lpFileName);
    }

    internal static void gyx()
    {
        // Bit 1 of the option word: for options 6 (binary 110), shifting right by one gives 3 and
        // masking with 1 leaves 1, so aie becomes true.
        aie = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    /// <summary>
    /// Reads the first 8 bytes of the eo struct as a pointer to its point data; a null slot gives a
    /// null pointer, not an error.
    /// </summary>
    internal static unsafe McGePoint3d* gzx(eo* a)
    {
        return *(McGePoint3d**)a;
    }

    /// <summary>
    /// The mesh's first int is returned as read, with no check on its value.
    /// </summary>
    internal static unsafe int hac(mcsMesh* a)
    {
        return *(int*)a;
    }

    /// <summary>
    /// Forwards to lgy, which yields the curve view of the entity geometry.
    /// </summary>
    internal static unsafe McGeCurve3d* hax(McsEntityGeometry* a)
    {
        return lgy(a);
    }

    internal static unsafe void hbr(mcsTriangle* a)
    {
    }

    internal static unsafe double* hcb(fg* a)
    {
        return *(double**)a;
    }

    internal static unsafe double* hcc(fg* a)
    {
        return *(double**)a;
    }

    /// <summary>
    /// The knot vector's first field is read as the pointer to its double values.
    /// </summary>
    internal static unsafe double* hcd(McGeKnotVector* a)
    {
        return *(double**)a;
    }

    internal static void hcp()
    {
        // The byte cast keeps only the low eight bits before bit 0 is tested; options 6 gives 0
        // there, so akd becomes false.
        akd = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    /// <summary>
    /// Forwards to lgz with the same string and character, keeping the C runtime name for callers.
    /// </summary>
    internal static unsafe char* wcsrchr(char* _String, [MarshalAs(UnmanagedType.U2)] char _C)
    {
        return lgz(_String, _C);
    }

    /// <summary>
    /// Forwards to the wide-character Win32 message call, passing wParam and lParam through
    /// unchanged.
    /// </summary>
    internal static unsafe long SendMessage(HWND__* hWnd, uint Msg, ulong wParam, long lParam)
    {
        return SendMessageW(hWnd, Msg, wParam, lParam);
    }

    /// <summary>
    /// Copies source into a through hct on the fv view, then returns the destination for chaining.
    /// </summary>
    internal static unsafe mcsWorkIDArray* hcu(mcsWorkIDArray* a, mcsWorkIDArray* source)
    {
        hct((fv*)a, (fv*)source);
        return a;
    }

    internal static unsafe void hcy(mcsWorkIDArray* a)
    {
        hda((fv*)a);
    }

    internal static unsafe mcsWorkIDArray* hdb(mcsWorkIDArray* a)
    {
        hcz((fv*)a);
        return a;
    }

    /// <summary>
    /// Copies the first 8 bytes of the shared empty string returned by McsGetEmptyStringW into a,
    /// so a starts as that same empty value; hdf below does the same but returns a.
    /// </summary>
    internal static unsafe void hde(McsStringW* a)
    {
        McsStringW* empty = McsGetEmptyStringW();
        *(long*)a = *(long*)empty;
    }

    internal static unsafe McsStringW* hdf(McsStringW* a)
    {
        McsStringW* empty = McsGetEmptyStringW();
        *(long*)a = *(long*)empty;
        return a;
    }

    /// <summary>
    /// IsEqualGUID reports equality as a nonzero int; the branches turn that into a strict true or
    /// false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hdi(_GUID* guidOne, _GUID* guidOther)
    {
        int equal;
        if (IsEqualGUID(guidOne, guidOther) == 0)
        {
            equal = 0;
        }
        else
        {
            equal = 1;
        }
        return (byte)equal != 0;
    }

    internal static unsafe void hdj(mcsGeomEntArray* a)
    {
        hdp((ez*)a);
    }

    internal static void hdn()
    {
        // Bit 2: options 6 shifted right by two gives 1, so aku becomes true, while options 3
        // gives 0 and false.
        aku = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    /// <summary>
    /// Copies the null-terminated UTF-16 text into a managed string; st must not be null.
    /// </summary>
    internal static unsafe string hdr(char* st)
    {
        return new string(st);
    }

    /// <summary>
    /// Packs color as R in the low byte, G in the next and B in the third, dropping alpha. Pure
    /// black keeps alpha only for the five levels tested below: for A = 255, A &lt;&lt; 24 is
    /// -16777216 as an int, and 4278190080 (0xFF000000) is returned. Black with any other alpha,
    /// such as 0 or 251, packs to 0.
    /// </summary>
    internal static uint hdr(Color color)
    {
        int alpha;
        uint rgb, greenBlue;
        int green = color.G << 8;
        greenBlue = (uint)color.B << 16 | (uint)green;
        rgb = color.R | greenBlue;
        // Only black needs the alpha check, since for any other color rgb is already nonzero and
        // unambiguous.
        if (rgb == 0u)
        {
            alpha = color.A << 24;
            if (alpha == -16777216)
            {
                return 4278190080u;
            }
            if (alpha == -33554432)
            {
                return 4261412864u;
            }
            if (alpha == -50331648)
            {
                return 4244635648u;
            }
            if (alpha == -67108864)
            {
                return 4227858432u;
            }
            if (alpha == -100663296)
            {
                return 4194304000u;
            }
        }
        return rgb;
    }

    /// <summary>
    /// Inverse of the packing above: the five black-with-alpha codes map back to black with alpha
    /// 255, 254, 253, 252 or 250.
    /// </summary>
    internal static Color hdr(uint clr)
    {
        if (clr == 4278190080u)
        {
            return Color.FromArgb(255, 0, 0, 0);
        }
        if (clr == 4261412864u)
        {
            return Color.FromArgb(254, 0, 0, 0);
        }
        if (clr == 4244635648u)
        {
            return Color.FromArgb(253, 0, 0, 0);
        }
        if (clr == 4227858432u)
        {
            return Color.FromArgb(252, 0, 0, 0);
        }
        if (clr == 4194304000u)
        {
            return Color.FromArgb(250, 0, 0, 0);
        }
        // Any other value is split into R from bits 0–7, G from bits 8–15 and B from bits 16–23,
        // with alpha 255. For 0x00336699, this gives R 0x99, G 0x66, B 0x33, and 0 becomes opaque
        // black.
        return Color.FromArgb((int)(byte)clr, (int)(byte)((ushort)clr >> 8), (int)(byte)(clr >> 16));
    }

    /// <summary>
    /// Release for em: gxi receives the stored value, then the slot is zeroed; hei is the matching
    /// zeroing initializer.
    /// </summary>
    internal static unsafe void heh(em* a)
    {
        gxi(*(long*)a);
        *(long*)a = 0L;
    }

    internal static unsafe em* hei(em* a)
    {
        *(long*)a = 0L;
        return a;
    }

    /// <summary>
    /// Same range-then-finish sequence for ej: hfi with 0 and -1, then her.
    /// </summary>
    internal static unsafe void hel(ej* a)
    {
        hfi(a, 0L, -1L);
        her(a);
    }

    /// <summary>
    /// Same sequence for jc: hfa with 0 and -1, then hes.
    /// </summary>
    internal static unsafe void hep(jc* a)
    {
        hfa(a, 0L, -1L);
        hes(a);
    }

    internal static void hfg()
    {
        avg = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    /// <summary>
    /// Stores the int converted to a double in the first 8 bytes; hfj(a, 5) writes the bits of 5.0,
    /// while hfk(a, 5L) below writes the raw integer 5, so the two leave different bit patterns.
    /// </summary>
    internal static unsafe MCSUID* hfj(MCSUID* a, int iVal)
    {
        *(double*)a = iVal;
        return a;
    }

    /// <summary>
    /// Copies the 8-byte value from uid as raw bits, so a double or integer stored there keeps its
    /// exact pattern.
    /// </summary>
    internal static unsafe MCSUID* hfj(MCSUID* a, MCSUID* uid)
    {
        *(long*)a = *(long*)uid;
        return a;
    }

    internal static unsafe MCSUID* hfj(MCSUID* a, double _dbl)
    {
        *(double*)a = _dbl;
        return a;
    }

    /// <summary>
    /// Clears the identifier to all-zero bits.
    /// </summary>
    internal static unsafe MCSUID* hfk(MCSUID* a)
    {
        *(long*)a = 0L;
        return a;
    }

    /// <summary>
    /// Stores the 64-bit integer as raw bits, with no conversion to double.
    /// </summary>
    internal static unsafe MCSUID* hfk(MCSUID* a, long _i64)
    {
        *(long*)a = _i64;
        return a;
    }

    [SpecialName]
    internal static unsafe MCSUID* hfk(MCSUID* a, MCSUID* uid)
    {
        *(long*)a = *(long*)uid;
        return a;
    }

    internal static unsafe MCSUID* hfk(MCSUID* a, double _dbl)
    {
        *(double*)a = _dbl;
        return a;
    }

    internal static void hfl()
    {
        awr = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hfn()
    {
        axe = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    /// <summary>
    /// True when the fc slot is zero, meaning no stream is held, for example after gvu, gvq or gvt.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hfp(fc* a)
    {
        return *(long*)a == 0L;
    }

    internal static void hfq()
    {
        azi = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hfr()
    {
        bat = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hft()
    {
        bbg = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hfv()
    {
        bbj = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hfw()
    {
        bcu = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hfy()
    {
        bdh = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hga()
    {
        bdj = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hgb()
    {
        beu = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hgd()
    {
        bfh = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    /// <summary>
    /// Conditional copy for kk: the target is cleared, then takes the source value only if hjl
    /// accepts it.
    /// </summary>
    [SpecialName]
    internal static unsafe kk* hja(kk* a, kk* lp)
    {
        *(long*)a = 0L;
        if (hjl(*(long*)lp))
        {
            *(long*)a = *(long*)lp;
        }
        return a;
    }

    /// <summary>
    /// Same conditional copy for jz, checked by hjm.
    /// </summary>
    [SpecialName]
    internal static unsafe jz* hjc(jz* a, jz* lp)
    {
        *(long*)a = 0L;
        if (hjm(*(long*)lp))
        {
            *(long*)a = *(long*)lp;
        }
        return a;
    }

    internal static void hjo()
    {
        bgq = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    /// <summary>
    /// Two-argument form passes both fv views to hcz, which the one-argument hdb uses alone for
    /// in-place setup.
    /// </summary>
    [SpecialName]
    internal static unsafe mcsWorkIDArray* hdb(mcsWorkIDArray* a, mcsWorkIDArray* cf)
    {
        hcz((fv*)a, (fv*)cf);
        return a;
    }

    internal static void hjp()
    {
        bnh = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hjr()
    {
        bnu = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hjt()
    {
        bov = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hju()
    {
        bqg = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hjw()
    {
        bqt = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hjy()
    {
        bqv = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hjz()
    {
        bsg = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hkb()
    {
        bst = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hkd()
    {
        bsv = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hke()
    {
        bug = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hkg()
    {
        but = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    /// <summary>
    /// Two-argument form of gup: gwy receives both arrays, and the destination is returned.
    /// </summary>
    [SpecialName]
    internal static unsafe mcsPolylineArray* gup(mcsPolylineArray* a, mcsPolylineArray* source)
    {
        gwy((ex*)a, (ex*)source);
        return a;
    }

    internal static void hkr()
    {
        buv = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    /// <summary>
    /// Forwards to lhc to get the surface view of the entity geometry.
    /// </summary>
    internal static unsafe McGeSurface* hku(McsEntityGeometry* a)
    {
        return lhc(a);
    }

    internal static void hky()
    {
        bwk = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hla()
    {
        bwx = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hlc()
    {
        bxx = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hld()
    {
        bzj = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hlf()
    {
        bzw = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hlh()
    {
        cac = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hli()
    {
        cbo = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hlk()
    {
        ccb = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    /// <summary>
    /// Accepts ids 1001 through 1005 inclusive, plus the ids listed in the switch; for example 1003
    /// and 42 return true, while 1000, 1006 and 33 return false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsSupportedEntityType(GeEntityId id)
    {
        int value = (int)id;
        if (value >= 1001 && value <= 1005)
        {
            return true;
        }
        switch (value)
        {
            case 11:
            case 17:
            case 19:
            case 23:
            case 25:
            case 29:
            case 30:
            case 31:
            case 32:
            case 42:
            case 49:
            case 69:
            case 80:
            case 81:
            case 82:
            case 83:
            case 84:
            case 85:
            case 86:
                return true;
            default:
                return false;
        }
    }

    internal static void hlm()
    {
        ccd = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hln()
    {
        cdo = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hlp()
    {
        ceb = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hlr()
    {
        cei = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hls()
    {
        cfu = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hlu()
    {
        cgh = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hlw()
    {
        cgn = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hlx()
    {
        chz = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hlz()
    {
        cim = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hmb()
    {
        cio = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hmc()
    {
        cjz = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hme()
    {
        ckm = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hmf()
    {
        cko = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hmg()
    {
        ckt = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hmi()
    {
        clg = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hmj()
    {
        cli = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hmk()
    {
        cln = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hmm()
    {
        cmb = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hmo()
    {
        cmd = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hmp()
    {
        cno = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hmr()
    {
        coc = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hmt()
    {
        coe = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hmu()
    {
        cpq = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hmw()
    {
        cqd = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hmx()
    {
        cqf = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hmy()
    {
        cqk = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hna()
    {
        cqx = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hnk()
    {
        cqz = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hno()
    {
        csm = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hnq()
    {
        csz = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    /// <summary>
    /// Returns the same fixed negative status code whatever the arguments, so this offset operation
    /// never succeeds and never touches contour or ofsData.
    /// </summary>
    internal static unsafe int hns(IMcGeomAlgoExtension* a, McGeCompositeCurve3d* contour, McGeCurve3dOffsetData* ofsData, [MarshalAs(UnmanagedType.U1)] bool bStoreAsTestSample)
    {
        return -2147467263;
    }

    /// <summary>
    /// Always reports 0.
    /// </summary>
    internal static unsafe int hnt(IMcGeomAlgoExtension* a)
    {
        return 0;
    }

    /// <summary>
    /// Fails with the same fixed code as hns for every sample index.
    /// </summary>
    internal static unsafe int hnu(IMcGeomAlgoExtension* a, int idxSample)
    {
        return -2147467263;
    }

    /// <summary>
    /// Returns the fixed failure code without writing pApproxSpline, so the caller's pointer keeps
    /// whatever it held before.
    /// </summary>
    internal static unsafe int hnv(IMcGeomAlgoExtension* a, McGeOffsetCurve3d* ofsCrv, McGeNurbCurve3d** pApproxSpline, double dtol)
    {
        return -2147467263;
    }

    /// <summary>
    /// Allocates a 16-byte block and constructs the extension in it with hnw. If hnw throws,
    /// constructed stays false, so the finally block frees the raw block and the global is never
    /// assigned. If allocation returns null, the global becomes null.
    /// </summary>
    internal static unsafe void initGeomExt()
    {
        CNetGeomAlgoExt* memory = (CNetGeomAlgoExt*)@new(16ul);
        CNetGeomAlgoExt* extension;
        bool constructed = false;
        try
        {
            if (memory != null)
            {
                extension = hnw(memory);
                constructed = true;
            }
            else
            {
                extension = null;
                constructed = true;
            }
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)memory, 16ul);
            }
        }
        gpNativeGeomAlgoExt = extension;
    }

    internal static unsafe void** hoy(void** objref)
    {
        return objref;
    }

    internal static unsafe McGeCurve3d** hpa(McGeCurve3d** objref)
    {
        return objref;
    }

    internal static unsafe oi* hpb(oi* objref)
    {
        return objref;
    }

    /// <summary>
    /// Reinterprets the key bits as unsigned: -1 becomes 4294967295 and non-negative keys are
    /// unchanged.
    /// </summary>
    internal static uint hpn(int key)
    {
        return (uint)key;
    }

    /// <summary>
    /// Compares the two pointed-to ints by value; both pointers must be valid.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hpo(int* pElement1, int* pElement2)
    {
        return (byte)((*pElement1 == *pElement2) ? 1 : 0) != 0;
    }

    internal static unsafe int** hpw(int** objref)
    {
        return objref;
    }

    internal static unsafe oi** hpx(oi** objref)
    {
        return objref;
    }

    internal static void hqg()
    {
        cue = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hqi()
    {
        cvx = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hqk()
    {
        cwk = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hqm()
    {
        czd = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hqn()
    {
        dao = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hqp()
    {
        dbb = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static unsafe IMcDbEntity* hqs(fe* a)
    {
        return *(IMcDbEntity**)a;
    }

    /// <summary>
    /// Release for fe: hqx receives the stored entity value and the slot is zeroed, so hqs returns
    /// null afterwards.
    /// </summary>
    internal static unsafe void hqt(fe* a)
    {
        hqx(*(long*)a);
        *(long*)a = 0L;
    }

    internal static unsafe fe* hqu(fe* a)
    {
        *(long*)a = 0L;
        return a;
    }

    internal static void hqz()
    {
        dbd = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hra()
    {
        dco = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hrc()
    {
        ddb = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hre()
    {
        ddl = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hrf()
    {
        dew = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hrh()
    {
        dfj = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hrj()
    {
        dfl = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hrk()
    {
        dgw = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hrm()
    {
        dhj = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hrn()
    {
        dhl = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hro()
    {
        dhq = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hrq()
    {
        did = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hrs()
    {
        dif = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hrt()
    {
        djr = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hrv()
    {
        dke = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    /// <summary>
    /// hsk returns the address of the value slot for key, and newValue is written through it, so
    /// any slot hsk gives, new or existing, ends up with this value.
    /// </summary>
    internal static unsafe void hrz(ov* a, int key, double newValue)
    {
        *hsk(a, key) = newValue;
    }

    /// <summary>
    /// Forwards the iteration step to lhf, which fills the next position, key pointer and value
    /// pointer.
    /// </summary>
    internal static unsafe void hsc(ov* a, __MCSPOSITION** rNextPosition, int** pKey, double** pValue)
    {
        lhf(a, rNextPosition, pKey, pValue);
    }

    /// <summary>
    /// Range call hpu with 0 and -1, followed by hss; hsn below follows the same order with hst and
    /// hsu.
    /// </summary>
    internal static unsafe void hsl(ok* a)
    {
        hpu(a, 0L, -1L);
        hss(a);
    }

    /// <summary>
    /// Reads the first field of ok as the pointer to its int-pointer storage.
    /// </summary>
    internal static unsafe int** hsm(ok* a)
    {
        return *(int***)a;
    }

    internal static unsafe void hsn(ow* a)
    {
        hst(a, 0L, -1L);
        hsu(a);
    }

    internal static unsafe oi** hso(ol* a)
    {
        return *(oi***)a;
    }

    /// <summary>
    /// Wraps the native polyline pointer in a new managed Polyline3d on each call; two calls give
    /// two wrapper objects over the same pointer.
    /// </summary>
    internal static unsafe Polyline3d hsq(mcsPline3d* v)
    {
        return new Polyline3d(v);
    }

    internal static unsafe double** htg(double** objref)
    {
        return objref;
    }

    internal static void hth()
    {
        dkg = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    /// <summary>
    /// True when the int at the start of the mapidx is below i; with a stored 3, i = 5 gives true
    /// and i = 3 gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hti(mapidx* a, int i)
    {
        return (byte)((*(int*)a < i) ? 1 : 0) != 0;
    }

    internal static unsafe void htk(mapidx* a)
    {
        gzb(a);
    }

    internal static void htl()
    {
        dlr = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void htn()
    {
        dme = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void htp()
    {
        dob = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void htq()
    {
        dpm = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hts()
    {
        dpz = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void htu()
    {
        dqb = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void htv()
    {
        drm = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void htx()
    {
        drz = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void htz()
    {
        dsb = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hua()
    {
        dtm = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void huc()
    {
        dtz = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hug()
    {
        dub = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void huh()
    {
        dvm = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void huj()
    {
        dvz = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hul()
    {
        dwd = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hum()
    {
        dxo = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void huo()
    {
        dyb = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void huq()
    {
        dyd = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    /// <summary>
    /// Absolute difference against tolerance, boundary included: Equ(1.0, 1.5, 0.5) is true since
    /// 0.5 &lt;= 0.5. A negative tolerance or a NaN argument always gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool Equ(double r1, double r2, double rTolerance)
    {
        int equal;
        if (Math.Abs(r2 - r1) <= rTolerance)
        {
            equal = 1;
        }
        else
        {
            equal = 0;
        }
        return (byte)equal != 0;
    }

    /// <summary>
    /// Casts the pointer without adjusting it, which relies on the text struct starting with its
    /// McsStringW.
    /// </summary>
    internal static unsafe McsStringW* hvo(mcsText* a)
    {
        return (McsStringW*)a;
    }

    internal static void hvp()
    {
        dzo = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hvr()
    {
        eab = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hvt()
    {
        ebc = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hvu()
    {
        ecn = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hvw()
    {
        eda = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hvy()
    {
        edc = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hvz()
    {
        een = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hwb()
    {
        efa = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hwd()
    {
        efc = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hwe()
    {
        egn = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hwg()
    {
        eha = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    internal static void hwh()
    {
        ehc = (_eds_GetArrOptions() >> 1 & 1) != 0;
    }

    internal static void hwi()
    {
        ehh = ((byte)_eds_GetArrOptions() & 1) != 0;
    }

    internal static void hwk()
    {
        // Each initializer reads the option word anew, so the cached flag reflects the options
        // when it ran; later changes are seen only if it runs again.
        ehu = (_eds_GetArrOptions() >> 2 & 1) != 0;
    }

    /// <summary>
    /// Same guarded construction as initGeomExt, with an 8-byte CANetLoader built by hwm. The
    /// finally block frees the block only when hwm throws, and gLoader is assigned only after
    /// construction finishes.
    /// </summary>
    internal static unsafe void MCSInit()
    {
        CANetLoader* memory = (CANetLoader*)@new(8ul);
        CANetLoader* loader;
        bool constructed = false;
        try
        {
            if (memory != null)
            {
                loader = hwm(memory);
                constructed = true;
            }
            else
            {
                loader = null;
                constructed = true;
            }
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)memory, 8ul);
            }
        }
        gLoader = loader;
    }

    /// <summary>
    /// Tears down gLoader with hwn and frees its 8 bytes, then clears the global and calls
    /// mcReleaseGCVictims. A second call skips hwn and delete because gLoader is already null, but
    /// it still calls mcReleaseGCVictims.
    /// </summary>
    internal static unsafe void MCSUnInit()
    {
        CANetLoader* ptr = gLoader;
        if (gLoader != null)
        {
            hwn(gLoader);
            delete((void*)ptr, 8ul);
        }
        gLoader = null;
        mcReleaseGCVictims();
    }

    /// <summary>
    /// Deleting destructor for CANetLoader: hwn always runs, and the 8-byte block is freed only
    /// when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* hwp(CANetLoader* a, uint flags)
    {
        hwn(a);
        if ((flags & 1u) != 0u)
        {
            delete((void*)a, 8ul);
        }
        return (void*)a;
    }

    /// <summary>
    /// The slot holds a GCHandle stored as an 8-byte integer; it is turned back into a handle and
    /// its Target is cast to ResolveEventHandler.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe ResolveEventHandler hwq(px* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (ResolveEventHandler)gCHandle.Target;
    }

    /// <summary>
    /// Replaces the handler held by the existing GCHandle and keeps the same handle, so the slot
    /// value does not change.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe px* hwr(px* a, ResolveEventHandler t)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Target = t;
        return a;
    }

    /// <summary>
    /// Frees the GCHandle and zeroes the slot; this must be the last use, since hwq and hwr both
    /// read the handle from the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void hws(px* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(long*)a = 0L;
    }
}
