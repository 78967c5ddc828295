/*
 * Declares managed types for native BIM controls. Two structs are opaque, fixed-size native
 * blocks. A tree-view interface is hosted inside a WinForms owner window and checks or reports IFC
 * items by their long handles. A directory tool imports a document's directory structure from a
 * JSON string and exports it back as a string.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Pelvira.DatabaseServices;


namespace Pelvira.BimControls
{
    /// <summary>
    /// Size = 72 sets the struct's byte size; the single long covers only its first 8 bytes, so the
    /// declared size, not the field, sets the layout.
    /// </summary>
    [NativeCppClass]
    [StructLayout(LayoutKind.Sequential, Size = 72)]
    [CLSCompliant(false)]
    public struct McBimDirectoryTool
    {
        long aact;
    }

    [NativeCppClass]
    [StructLayout(LayoutKind.Sequential, Size = 80)]
    [CLSCompliant(false)]
    public struct McBimTreeViewCtrl
    {
        long aacq;
    }

    public interface IWpfNetBimTreeView : global::System.IDisposable
    {
        /// <summary>
        /// U1 marshals the result as a single byte rather than the default four-byte BOOL.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool Initialize(global::System.Windows.Forms.IWin32Window owner, int x, int y, int width, int height);

        global::System.IntPtr GetHandle();

        [return: MarshalAs(UnmanagedType.U1)]
        bool Reload();

        [return: MarshalAs(UnmanagedType.U1)]
        bool CheckIfcItems(global::System.Collections.Generic.ICollection<long> handles);

        global::System.Collections.Generic.ICollection<long> GetCheckedIfcItems();

        void SetCallBack(McNetBimTreeViewCallBack pCallBack);
    }

    public interface INetBimDirectoryTool : global::System.IDisposable
    {
        [return: MarshalAs(UnmanagedType.U1)]
        bool ImportDirStructure(McDocument Doc, string sJsonStructure);

        string ExportDirStructure(McDocument Doc);
    }
}
