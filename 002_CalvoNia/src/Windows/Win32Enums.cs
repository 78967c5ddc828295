/*
 * Win32 message, notification and flag values for header, list-view, tree-view and custom-draw
 * interop. Message codes are a control's base plus an offset, notification codes count down from a
 * zero or negative base, and flag values combine with bitwise OR. W32_WM.REFLECT and W32_OCM cover
 * messages that a parent sends back to the control.
 */
namespace CalvoNia.Windows
{
    /// <summary>
    /// Message bases step by 256, from LVM_FIRST 4096 (0x1000) to CBM_FIRST 5888 (0x1700), with
    /// CCM_FIRST at 8192; the last three bases are for notifications and are zero or negative.
    /// </summary>
    public enum BaseCodes
    {
        LVM_FIRST = 4096,
        TV_FIRST = 4352,
        HDM_FIRST = 4608,
        TCM_FIRST = 4864,
        PGM_FIRST = 5120,
        ECM_FIRST = 5376,
        BCM_FIRST = 5632,
        CBM_FIRST = 5888,
        CCM_FIRST = 8192,
        NM_FIRST = 0,
        LVN_FIRST = -100,
        HDN_FIRST = -300,
    }

    public enum W32_HDF
    {
        HDF_LEFT = 0,
        HDF_RIGHT = 1,
        HDF_CENTER = 2,
        /// <summary>
        /// JUSTIFYMASK (3) covers LEFT, RIGHT and CENTER; NOJUSTIFY (65532, 0xFFFC) is its
        /// complement within 16 bits, so fmt &amp; HDF_NOJUSTIFY clears the alignment before a new
        /// one is ORed in.
        /// </summary>
        HDF_JUSTIFYMASK = 3,
        HDF_NOJUSTIFY = 65532,
        HDF_RTLREADING = 4,
        HDF_SORTDOWN = 512,
        HDF_SORTUP = 1024,
        /// <summary>
        /// HDF_SORTED (1536) is SORTDOWN (512) | SORTUP (1024), a mask over both sort-arrow bits.
        /// </summary>
        HDF_SORTED = 1536,
        HDF_NOSORT = 61951,
        HDF_IMAGE = 2048,
        HDF_BITMAP_ON_RIGHT = 4096,
        HDF_BITMAP = 8192,
        HDF_STRING = 16384,
        HDF_OWNERDRAW = 32768,
    }

    public enum W32_HDFT
    {
        HDFT_ISSTRING = 0,
        HDFT_ISNUMBER = 1,
        /// <summary>
        /// HDFT_HASNOVALUE (32768, 0x8000) is a flag ORed onto ISSTRING or ISNUMBER rather than a
        /// third type.
        /// </summary>
        HDFT_HASNOVALUE = 32768,
    }

    public enum W32_HDI
    {
        HDI_WIDTH = 1,
        /// <summary>
        /// HDI_WIDTH and HDI_HEIGHT share the value 1, as both select the same cxy member of
        /// HDITEM.
        /// </summary>
        HDI_HEIGHT = 1,
        HDI_TEXT = 2,
        HDI_FORMAT = 4,
        HDI_LPARAM = 8,
        HDI_BITMAP = 16,
        HDI_IMAGE = 32,
        HDI_DI_SETITEM = 64,
        HDI_ORDER = 128,
        HDI_FILTER = 256,
    }

    /// <summary>
    /// Each code is HDM_FIRST (4608) plus an offset, with separate ANSI and Unicode forms:
    /// HDM_GETITEMA is 4608+3, HDM_GETITEMW is 4608+11; HDITEM is declared with CharSet.Unicode,
    /// which matches the W forms.
    /// </summary>
    public enum W32_HDM
    {
        HDM_FIRST = 4608,
        HDM_GETITEMCOUNT = 4608,
        HDM_INSERTITEMA = 4609,
        HDM_DELETEITEM = 4610,
        HDM_GETITEMA = 4611,
        HDM_SETITEMA = 4612,
        HDM_LAYOUT = 4613,
        HDM_HITTEST = 4614,
        HDM_GETITEMRECT = 4615,
        HDM_SETIMAGELIST = 4616,
        HDM_GETIMAGELIST = 4617,
        HDM_INSERTITEMW = 4618,
        HDM_GETITEMW = 4619,
        HDM_SETITEMW = 4620,
        HDM_ORDERTOINDEX = 4623,
        HDM_CREATEDRAGIMAGE = 4624,
        HDM_GETORDERARRAY = 4625,
        HDM_SETORDERARRAY = 4626,
        HDM_SETHOTDIVIDER = 4627,
        HDM_SETBITMAPMARGIN = 4628,
        HDM_GETBITMAPMARGIN = 4629,
        HDM_SETFILTERCHANGETIMEOUT = 4630,
        HDM_EDITFILTER = 4631,
        HDM_CLEARFILTER = 4632,
    }

    /// <summary>
    /// Codes count down from -300, and each Unicode code is its ANSI code minus 20, e.g.
    /// HDN_ITEMCLICKA -302 and HDN_ITEMCLICKW -322.
    /// </summary>
    public enum W32_HDN
    {
        HDN_FIRST = -300,
        HDN_ITEMCHANGINGA = -300,
        HDN_ITEMCHANGEDA = -301,
        HDN_ITEMCLICKA = -302,
        HDN_ITEMDBLCLICKA = -303,
        HDN_DIVIDERDBLCLICKA = -305,
        HDN_BEGINTRACKA = -306,
        HDN_ENDTRACKA = -307,
        HDN_TRACKA = -308,
        HDN_GETDISPINFOA = -309,
        HDN_BEGINDRAG = -310,
        HDN_ENDDRAG = -311,
        HDN_FILTERCHANGE = -312,
        HDN_FILTERBTNCLICK = -313,
        HDN_ITEMCHANGINGW = -320,
        HDN_ITEMCHANGEDW = -321,
        HDN_ITEMCLICKW = -322,
        HDN_ITEMDBLCLICKW = -323,
        HDN_DIVIDERDBLCLICKW = -325,
        HDN_BEGINTRACKW = -326,
        HDN_ENDTRACKW = -327,
        HDN_TRACKW = -328,
        HDN_GETDISPINFOW = -329,
    }

    public enum W32_HDS
    {
        HDS_HORZ = 0,
        HDS_BUTTONS = 2,
        HDS_HOTTRACK = 4,
        HDS_HIDDEN = 8,
        HDS_DRAGDROP = 64,
        HDS_FULLDRAG = 128,
        HDS_FILTERBAR = 256,
    }

    /// <summary>
    /// Bits reported in HDHITTESTINFO.flags; ABOVE, BELOW, TORIGHT and TOLEFT (256 to 2048)
    /// describe a point outside the control and can combine.
    /// </summary>
    public enum W32_HHT
    {
        HHT_NOWHERE = 1,
        HHT_ONHEADER = 2,
        HHT_ONDIVIDER = 4,
        HHT_ONDIVOPEN = 8,
        HHT_ONFILTER = 16,
        HHT_ONFILTERBUTTON = 32,
        HHT_ABOVE = 256,
        HHT_BELOW = 512,
        HHT_TORIGHT = 1024,
        HHT_TOLEFT = 2048,
    }

    public enum W32_LVIF
    {
        LVIF_TEXT = 1,
        LVIF_IMAGE = 2,
        LVIF_PARAM = 4,
        LVIF_STATE = 8,
        LVIF_INDENT = 16,
        LVIF_NORECOMPUTE = 2048,
    }

    public enum W32_LVIR
    {
        LVIR_BOUNDS = 0,
        LVIR_ICON = 1,
        LVIR_LABEL = 2,
        LVIR_SELECTBOUNDS = 3,
    }

    public enum W32_LVIS
    {
        LVIS_FOCUSED = 1,
        LVIS_SELECTED = 2,
        LVIS_CUT = 4,
        LVIS_DROPHILITED = 8,
        LVIS_ACTIVATING = 32,
        /// <summary>
        /// OVERLAYMASK (0x0F00) holds an overlay image index in bits 8-11, and STATEIMAGEMASK
        /// (0xF000) a state image index in bits 12-15, so index n is stored as n &lt;&lt; 12.
        /// </summary>
        LVIS_OVERLAYMASK = 3840,
        LVIS_STATEIMAGEMASK = 61440,
    }

    /// <summary>
    /// ANSI/Unicode pairs are spaced unevenly (BEGINLABELEDITA -105 vs W -175, GETDISPINFOA -150 vs
    /// W -177), so no single offset converts one form to the other.
    /// </summary>
    public enum W32_LVN
    {
        LVN_FIRST = -100,
        LVN_ITEMCHANGING = -100,
        LVN_ITEMCHANGED = -101,
        LVN_INSERTITEM = -102,
        LVN_DELETEITEM = -103,
        LVN_DELETEALLITEMS = -104,
        LVN_BEGINLABELEDITA = -105,
        LVN_ENDLABELEDITA = -106,
        LVN_COLUMNCLICK = -108,
        LVN_BEGINDRAG = -109,
        LVN_BEGINRDRAG = -111,
        LVN_ODCACHEHINT = -113,
        LVN_ITEMACTIVATE = -114,
        LVN_ODSTATECHANGED = -115,
        LVN_HOTTRACK = -121,
        LVN_GETDISPINFOA = -150,
        LVN_SETDISPINFOA = -151,
        LVN_ODFINDITEMA = -152,
        LVN_KEYDOWN = -155,
        LVN_MARQUEEBEGIN = -156,
        LVN_GETINFOTIPA = -157,
        LVN_GETINFOTIPW = -158,
        LVN_BEGINLABELEDITW = -175,
        LVN_ENDLABELEDITW = -176,
        LVN_GETDISPINFOW = -177,
        LVN_SETDISPINFOW = -178,
        LVN_ODFINDITEMW = -179,
        LVN_BEGINSCROLL = -180,
        LVN_ENDSCROLL = -181,
    }

    public enum W32_NM
    {
        NM_FIRST = 0,
        NM_OUTOFMEMORY = -1,
        NM_CLICK = -2,
        NM_DBLCLK = -3,
        NM_RETURN = -4,
        NM_RCLICK = -5,
        NM_RDBLCLK = -6,
        NM_SETFOCUS = -7,
        NM_KILLFOCUS = -8,
        /// <summary>
        /// NM_CUSTOMDRAW (-12) has the same value as W32_CDDS.CUSTOMDRAW.
        /// </summary>
        NM_CUSTOMDRAW = -12,
        NM_HOVER = -13,
        NM_NCHITTEST = -14,
        NM_KEYDOWN = -15,
        NM_RELEASEDCAPTURE = -16,
        NM_SETCURSOR = -17,
        NM_CHAR = -18,
        NM_TOOLTIPSCREATED = -19,
        NM_LDOWN = -20,
        NM_RDOWN = -21,
        NM_THEMECHANGED = -22,
    }

    /// <summary>
    /// Each code is OCM__BASE (8192) plus an ordinary window message, e.g. OCM_NOTIFY 8270 = 8192 +
    /// 78, which is W32_WM.REFLECT + W32_WM.NOTIFY.
    /// </summary>
    public enum W32_OCM
    {
        OCM__BASE = 8192,
        OCM_COMMAND = 8465,
        OCM_CTLCOLORBTN = 8501,
        OCM_CTLCOLOREDIT = 8499,
        OCM_CTLCOLORDLG = 8502,
        OCM_CTLCOLORLISTBOX = 8500,
        OCM_CTLCOLORMSGBOX = 8498,
        OCM_CTLCOLORSCROLLBAR = 8503,
        OCM_CTLCOLORSTATIC = 8504,
        OCM_CTLCOLOR = 8217,
        OCM_DRAWITEM = 8235,
        OCM_MEASUREITEM = 8236,
        OCM_DELETEITEM = 8237,
        OCM_VKEYTOITEM = 8238,
        OCM_CHARTOITEM = 8239,
        OCM_COMPAREITEM = 8249,
        OCM_HSCROLL = 8468,
        OCM_VSCROLL = 8469,
        OCM_PARENTNOTIFY = 8720,
        OCM_NOTIFY = 8270,
    }

    /// <summary>
    /// Sequential values, not bits, so exactly one relation is passed at a time.
    /// </summary>
    public enum W32_TVGN
    {
        TVGN_ROOT = 0,
        TVGN_NEXT = 1,
        TVGN_PREVIOUS = 2,
        TVGN_PARENT = 3,
        TVGN_CHILD = 4,
        TVGN_FIRSTVISIBLE = 5,
        TVGN_NEXTVISIBLE = 6,
        TVGN_PREVIOUSVISIBLE = 7,
        TVGN_DROPHILITE = 8,
        TVGN_CARET = 9,
        TVGN_LASTVISIBLE = 10,
        TVGN_NEXTSELECTED = 11,
    }

    /// <summary>
    /// Stages of a custom draw notification (dwDrawStage); CUSTOMDRAW is the notification code
    /// NM_CUSTOMDRAW that carries it.
    /// </summary>
    public enum W32_CDDS
    {
        CUSTOMDRAW = -12,
        CDDS_PREPAINT = 1,
        CDDS_POSTPAINT = 2,
        CDDS_ITEM = 65536,
        /// <summary>
        /// ITEMPREPAINT (65537) is CDDS_ITEM | CDDS_PREPAINT; adding CDDS_SUBITEM gives 196609 for
        /// a sub-item prepaint stage.
        /// </summary>
        CDDS_ITEMPREPAINT = 65537,
        CDDS_SUBITEM = 131072,
    }

    /// <summary>
    /// Answers to a custom draw notification (flags).
    /// </summary>
    public enum W32_CDRF
    {
        CDRF_DODEFAULT = 0,
        CDRF_NEWFONT = 2,
        CDRF_SKIPDEFAULT = 4,
        CDRF_NOTIFYPOSTPAINT = 16,
        /// <summary>
        /// Returning NOTIFYITEMDRAW (32) from the prepaint stage requests per-item stages;
        /// DODEFAULT (0) lets the control paint normally.
        /// </summary>
        CDRF_NOTIFYITEMDRAW = 32,
    }

    /// <summary>
    /// List-view message codes, equal to LVM_FIRST plus an offset.
    /// </summary>
    public enum W32_LVM
    {
        LVM_FIRST = 4096,
    }

    /// <summary>
    /// Window messages; REFLECT is added to a notification that a control gets back from its
    /// parent.
    /// </summary>
    public enum W32_WM
    {
        ERASEBKGND = 20,
        NOTIFY = 78,
        TIMER = 275,
        /// <summary>
        /// REFLECT is an offset rather than a message of its own, equal to W32_OCM.OCM__BASE.
        /// </summary>
        REFLECT = 8192,
    }
}
