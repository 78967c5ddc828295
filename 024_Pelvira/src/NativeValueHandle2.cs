/*
 * An 8-byte handle value; the native routines CopyMethodHandle and FreeMethodHandle copy and free
 * it.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct NativeValueHandle2
{
    /* Native copy */
    [SpecialName]
    public static unsafe void CopyFrom(NativeValueHandle2* target, NativeValueHandle2* source)
    {
        Module1.CopyMethodHandle(target, source);
    }

    /* Native destructor */
    [SpecialName]
    public static unsafe void Destroy(NativeValueHandle2* target)
    {
        Module1.FreeMethodHandle(target);
        return;
    }

    /// <summary>
    /// The single field fills the declared 8-byte size and is touched only by those routines.
    /// </summary>
    private unsafe Int64 handle;

}
