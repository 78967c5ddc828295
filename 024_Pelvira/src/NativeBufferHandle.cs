/*
 * An 8-byte handle wrapper whose copying is done by Module1.CopyObjectHandle and whose teardown is
 * done by Module1.FreeObjectHandle.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct NativeBufferHandle
{
    /* Native copy */
    [SpecialName]
    public static unsafe void CopyFrom(NativeBufferHandle* target, NativeBufferHandle* source)
    {
        Module1.CopyObjectHandle(target, source);
    }

    /* Native destructor */
    [SpecialName]
    public static unsafe void Destroy(NativeBufferHandle* target)
    {
        Module1.FreeObjectHandle(target);
        return;
    }

    /// <summary>
    /// The single field fills the declared 8 bytes and is only reached through the native routines.
    /// </summary>
    private unsafe Int64 handle;

}
