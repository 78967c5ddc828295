using System;
using System.Runtime.InteropServices;

namespace CalvoNia.Windows
{
    /// <summary>
    /// Layouts for native header and notify calls. Field order and sizes must match the native
    /// definitions, because the default sequential layout is relied on when marshalling.
    /// </summary>
    public struct HDHITTESTINFO
    {
        /// <summary>
        /// These fields are declared as int (32-bit), matching the native POINT;
        /// size and offsets follow these declarations.
        /// </summary>
        public int x;
        public int y;
        public uint flags;
        public int iItem;
    }

    public struct HDLAYOUT
    {
        /// <summary>
        /// Native pointers, to a RECT (prc) and to a window position (pwpos); the caller owns the
        /// memory they point to.
        /// </summary>
        public IntPtr prc;
        public IntPtr pwpos;
    }

    public struct NMHDFILTERBTNCLICK
    {
        public NMHDR hdr;
        public int iItem;
        public RECT rc;
    }

    /// <summary>
    /// Common header at the start of every WM_NOTIFY payload; code holds an NM_, LVN_ or HDN_
    /// value.
    /// </summary>
    public struct NMHDR
    {
        public IntPtr hwndFrom;
        /// <summary>
        /// Declared as UIntPtr so that it matches the pointer-sized native field on both 32-bit and
        /// 64-bit processes.
        /// </summary>
        public UIntPtr idFrom;
        public int code;
    }

    public struct NMHEADER
    {
        public NMHDR hdr;
        public int iItem;
        public int iButton;
        public IntPtr pitem;
    }

    public struct POINT
    {
        public int x;
        public int y;
    }

    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    /// <summary>
    /// A header item, as HDM_GETITEM and HDM_SETITEM read and write the members named by mask.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct HDITEM
    {
        public W32_HDI mask;
        public int cxy;
        public string pszText;
        public IntPtr hbm;
        public int cchTextMax;
        public W32_HDF fmt;
        public IntPtr lParam;
        public int iImage;
        public int iOrder;
        public uint type;
        public IntPtr pvFilter;
    }

    /// <summary>
    /// The text filter of a header item (HDFT_ISSTRING), pointed at by HDITEM.pvFilter.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct HDTEXTFILTER
    {
        public string pszText;
        public int cchTextMax;
    }

    /// <summary>
    /// A list-view item, as the LVM_ item messages read and write the members named by mask.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct LVITEM
    {
        public W32_LVIF mask;
        public int iItem;
        public int iSubItem;
        public W32_LVIS state;
        public W32_LVIS stateMask;
        public string pszText;
        public int cchTextMax;
        public int iImage;
        public IntPtr lParam;
        public int iIndent;
    }

    /// <summary>
    /// A custom draw notification (NM_CUSTOMDRAW): the stage, the device context and the item.
    /// </summary>
    public struct NMCUSTOMDRAW
    {
        public NMHDR hdr;
        public int dwDrawStage;
        public IntPtr hdc;
        public RECT rc;
        public IntPtr dwItemSpec;
        public uint uItemState;
        public IntPtr lItemlParam;
    }

    /// <summary>
    /// A list view's custom draw notification: the common part, the colours and the sub-item.
    /// </summary>
    public struct NMLVCUSTOMDRAW
    {
        public NMCUSTOMDRAW nmcd;
        public int clrText;
        public int clrTextBk;
        public int iSubItem;
    }

    /// <summary>
    /// The metrics of a device context's font (GetTextMetrics).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct TextMetric
    {
        public int tmHeight;
        public int tmAscent;
        public int tmDescent;
        public int tmInternalLeading;
        public int tmExternalLeading;
        public int tmAveCharWidth;
        public int tmMaxCharWidth;
        public int tmWeight;
        public int tmOverhang;
        public int tmDigitizedAspectX;
        public int tmDigitizedAspectY;
        public char tmFirstChar;
        public char tmLastChar;
        public char tmDefaultChar;
        public char tmBreakChar;
        public byte tmItalic;
        public byte tmUnderlined;
        public byte tmStruckOut;
        public byte tmPitchAndFamily;
        public byte tmCharSet;
    }
}
