/*
 * An 8-byte handle whose copy and destroy operations are both forwarded to native Module1
 * routines. Its contents are never read on the managed side.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct NativeCopyHandle
{
    /* Native copy */
    [SpecialName]
    public static unsafe void CopyFrom(NativeCopyHandle* target, NativeCopyHandle* source)
    {
        Module1.CopyNativeCopyHandle(target, source);
    }

    /* Native destructor */
    [SpecialName]
    public static unsafe void Destroy(NativeCopyHandle* target)
    {
        Module1.DestroyNativeCopyHandle(target);
        return;
    }

    /// <summary>
    /// The single private field makes up the whole 8-byte layout.
    /// </summary>
    private unsafe Int64 handle;

}
