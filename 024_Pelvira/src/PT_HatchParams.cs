/*
 * An 80-byte parameter block that is copied and destroyed only through Module1. Managed code holds
 * it by pointer.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

/// <summary>
/// One Int64 is declared, and the Size of 80 reserves the rest of the block that the native
/// routines work on.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 80)]
public struct PT_HatchParams
{
    /* Native copy */
    [SpecialName]
    public static unsafe void CopyFrom(PT_HatchParams* target, PT_HatchParams* source)
    {
        Module1.CopyHatchParams(target, source);
    }

    /* Native destructor */
    [SpecialName]
    public static unsafe void Destroy(PT_HatchParams* target)
    {
        Module1.DestroyHatchParams(target);
        return;
    }

    private unsafe Int64 handle;

}
