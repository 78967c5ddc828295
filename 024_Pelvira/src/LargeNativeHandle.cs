/*
 * An opaque 24-byte value type that hands both copying and destruction to native routines in
 * Module1, so callers never touch its bytes directly.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

/// <summary>
/// Only one 8-byte field is declared, so the explicit Size fixes the full 24-byte footprint the
/// native side expects.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
public struct LargeNativeHandle
{
    /* Native copy */
    [SpecialName]
    public static unsafe void CopyFrom(LargeNativeHandle* target, LargeNativeHandle* source)
    {
        Module1.CopyLargeNativeHandle(target, source);
    }

    /* Native destructor */
    [SpecialName]
    public static unsafe void Destroy(LargeNativeHandle* target)
    {
        Module1.DestroyLargeNativeHandle(target);
        return;
    }

    private unsafe Int64 handle;

}
