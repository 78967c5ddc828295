using System;

namespace CalvoNia.Windows
{
    /// <summary>
    /// Layouts for native header and notify calls. Field order and sizes must match the native
    /// definitions, because the default sequential layout is relied on when marshalling.
    /// </summary>
    public struct HDHITTESTINFO
    {
        /// <summary>
        /// These fields are declared as long (64-bit), while the native POINT uses 32-bit ints;
        /// size and offsets follow these declarations.
        /// </summary>
        public long x;
        public long y;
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
}
