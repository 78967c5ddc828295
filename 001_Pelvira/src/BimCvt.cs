/*
 * Converts between managed values and native records. One direction produces managed GUIDs,
 * points, vectors, colours and strings; the other turns managed collections into native arrays.
 * The FillFrom helpers share one pattern. If the collection is null, they do nothing. Otherwise
 * they pass Count to a Module1 call and write each element, in enumeration order, through the
 * pointer Module1 returns for its index. Narrower integers are widened to int, unsigned ones cast
 * bit for bit, and float widened to double. FillOrClearFromInts differs only in its handling of
 * null.
 */
using Pelvira.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

internal static class BimCvt
{
    /// <summary>
    /// Writes vec's components into the native vector and returns the same pointer, so the call can
    /// be used inline as an argument.
    /// </summary>
    public static unsafe McGeVector3d* convert(McGeVector3d* pV, Vector3d vec)
    {
        Module1.bct(pV, vec.X, vec.Y, vec.Z);
        return pV;
    }
    public static unsafe Point3d convert(McGePoint3d* pnt)
    {
        return new Point3d(pnt);
    }
    public static unsafe Vector3d convert(McGeVector3d* vec)
    {
        return new Vector3d(vec);
    }
    public static unsafe object convertVariantToObject(MCSVariant* variant)
    {
        return Module1.ReadVariantValue(variant);
    }
    public static unsafe Point convert(tagPOINT* pnt)
    {
        // Reads two 4-byte ints: x at offset 0 and y at offset 4.
        Point p = new Point(*(int*)(pnt), *(int*)((byte*)(pnt) + 4));
        return p;
    }
    /// <summary>
    /// Red is in the low byte, green in the next and blue in the third. For example, 0x00332211
    /// gives R=0x11, G=0x22 and B=0x33. The top byte is ignored and the result is opaque, except
    /// for the five listed black values, whose top byte becomes the alpha.
    /// </summary>
    public static Color convert(uint clr)
    {
        if (clr == 0xff000000)
        {
            return Color.FromArgb(255, 0, 0, 0);
        }
        else if (clr == 0xfe000000)
        {
            return Color.FromArgb(254, 0, 0, 0);
        }
        else if (clr == 0xfd000000)
        {
            return Color.FromArgb(253, 0, 0, 0);
        }
        else if (clr == 0xfc000000)
        {
            return Color.FromArgb(252, 0, 0, 0);
        }
        if (clr == 0xfa000000)
        {
            return Color.FromArgb(250, 0, 0, 0);
        }

        // (ushort)(clr) >> 8 keeps bits 8 to 15, and (byte)(clr >> 16) keeps bits 16 to 23.
        return Color.FromArgb((byte)(clr),
                          (byte)((ushort)(clr) >> 8),
                          (byte)(clr >> 16));
    }
    public static uint convert(Color color)
    {
       // Packs R, G and B the same way as the decoder; the two << 8 shifts move blue up by 16.
       // Alpha is dropped, so translucent red packs as 0x000000FF.
       uint ui = color.R | (uint)color.G << 8 | (uint)color.B << 8 << 8;
        if (ui == 0)
        {
            // color.A << 24 is an int, so alpha 255 becomes -16777216, which is 0xFF000000 read as
            // signed. Each constant below is one of the five special alphas shifted the same way,
            // so pure black with those alphas round-trips through convert(uint).
            int alpha = color.A << 24;
            if (alpha == -16777216)
            {
                return 0xff000000;
            }
            else if (alpha == -33554432)
            {
                return 0xfe000000;
            }
            else if (alpha == -50331648)
            {
                return 0xfd000000;
            }
            else if (alpha == -67108864)
            {
                return 0xfc000000;
            }
            else if (alpha == -100663296)
            {
                return 0xfa000000;
            }
        }
        return ui;
    }
    public static unsafe List<String> convert(da* arr)
    {
        // The size is read once and used as the capacity. Each element becomes a new managed
        // string.
        int uSize = Module1.bcy(arr);
        List<String> strVector = new List<String>(uSize);
        for (int i = 0; i < uSize; ++i)
            strVector.Add(BimCvt.convert(Module1.bcx(Module1.bix(arr, i))));
        return strVector;
    }
    public static unsafe String convert(char *st)
    {
        // new String(char*) copies characters up to the first null char.
        return new String(st);
    }
    public static unsafe Guid convert(_GUID *guid)
    {
        // Reads a 4-byte field at offset 0, two 2-byte fields at 4 and 6, and then bytes 8 to 15
        // in order, matching the Guid(uint, ushort, ushort, eight bytes) constructor.
        Guid gd = new Guid(*(UInt32*)guid, *(UInt16*)((byte*)(guid) + 4), *(UInt16*)((byte*)(guid) + 6),
            *((byte*)(guid) + 8), *((byte*)(guid) + 9), *((byte*)(guid) + 10), *((byte*)(guid) + 11),
            *((byte*)(guid) + 12), *((byte*)(guid) + 13), *((byte*)(guid) + 14), *((byte*)(guid) + 15));
        return gd;
    }

    public static unsafe void FillFromBools(dy* arr, ICollection<bool> collection)
    {
        if (collection != null)
        {
            Module1.bej(arr, collection.Count, -1);
            int n = 0;
            foreach (bool v in collection)
            {
                // true is written as the int 1 and false as 0.
                int nv = v ? 1 : 0;
                *(Module1.bjc(arr, n)) = nv;
                n++;
            }
        }
    }

    public static unsafe void FillFromBytes(ea* arr, ICollection<Byte> collection)
    {
        if (collection != null)
        {
            Module1.beu(arr, collection.Count, -1);
            int n = 0;
            foreach (Byte v in collection)
            {
                *(Module1.bjb(arr, n)) = v;
                n++;
            }
        }
    }

    public static unsafe void FillFromShorts(dy* arr, ICollection<short> collection)
    {
        if (collection != null)
        {
            Module1.bej(arr, collection.Count, -1);
            int n = 0;
            foreach (Int16 v in collection)
            {
                // Sign-extended, so -5 is stored as -5.
                int nv = v;
                *(Module1.bjc(arr, n)) = nv;
                n++;
            }
        }
    }

    public static unsafe void FillFromUShorts(dy* arr, ICollection<ushort> collection)
    {
        if (collection != null)
        {
            Module1.bej(arr, collection.Count, -1);
            int n = 0;
            foreach (UInt16 v in collection)
            {
                // Zero-extended, so 65535 is stored as 65535.
                int nv = v;
                *(Module1.bjc(arr, n)) = nv;
                n++;
            }
        }
    }

    public static unsafe void FillFromInts(dy* arr, ICollection<int> collection)
    {
        if (collection != null)
        {
            Module1.bej(arr, collection.Count, -1);
            int n = 0;
            foreach (Int32 v in collection)
            {
                *(Module1.bjc(arr, n)) = v;
                n++;
            }
        }
    }

    public static unsafe void FillFromUInts(dy* arr, ICollection<UInt32> collection)
    {
        if (collection != null)
        {
            Module1.bej(arr, collection.Count, -1);
            int n = 0;
            foreach (UInt32 v in collection)
            {
                *(Module1.bjc(arr, n)) = (int)v;
                n++;
            }
        }
    }

    public static unsafe void FillFromSBytes(dy* arr, ICollection<sbyte> collection)
    {
        if (collection != null)
        {
            Module1.bej(arr, collection.Count, -1);
            int n = 0;
            foreach (SByte v in collection)
            {
                // Sign-extended, so -1 is stored as -1.
                int nv = v;
                *(Module1.bjc(arr, n)) = nv;
                n++;
            }
        }
    }

    public static unsafe void FillFromDoubles(dx* arr, ICollection<double> collection)
    {
        if (collection != null)
        {
            Module1.beh(arr, collection.Count, -1);
            int n = 0;
            foreach (double v in collection)
            {
                *(Module1.bjh(arr, n)) = v;
                n++;
            }
        }
    }
    public static unsafe void FillFromFloats(dx* arr, ICollection<float> collection)
    {
        if (collection != null)
        {
            Module1.beh(arr, collection.Count, -1);
            int n = 0;
            foreach (float v in collection)
            {
                // Widening is exact, so 0.1f is stored as 0.100000001490116 rather than 0.1.
                double d = v;
                *(Module1.bjh(arr, n)) = d;
                n++;
            }
        }
    }

    public static unsafe void FillFromLongs(eb* arr, ICollection<Int64> collection)
    {
        if (collection != null)
        {
            Module1.bet(arr, collection.Count, -1);
            int n = 0;
            foreach (Int64 v in collection)
            {
                *(Module1.bja(arr, n)) = v;
                n++;
            }
        }
    }

    public static unsafe void FillFromULongs(eb* arr, ICollection<UInt64> collection)
    {
        if (collection != null)
        {
            Module1.bet(arr, collection.Count, -1);
            int n = 0;
            foreach (UInt64 v in collection)
            {
                *(Module1.bja(arr, n)) = (Int64)v;
                n++;
            }
        }
    }

    /// <summary>
    /// Identity conversion; int and Int32 are the same type.
    /// </summary>
    public static Int32 ToNativeInt(int v)
    {
        return v;
    }
    public static unsafe void FillOrClearFromInts(dy* arr, ICollection<int> pValues)
    {
        // A null collection still calls bej, with 0 as the count, where FillFromInts does nothing
        // at all.
        if (pValues == null)
            Module1.bej(arr, 0, -1);
        else
        {
            Module1.bej(arr, pValues.Count, -1);
            int n = 0;
            foreach (int v in pValues)
            {
                *(Module1.bjc(arr, n)) = ToNativeInt(v);
                n++;
            }
        }
    }
}
