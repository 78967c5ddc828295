/*
 * An 8-byte string handle that is copied by Module1.CopyStringA and destroyed by
 * Module1.DestroyStringA. Managed code keeps only the opaque value.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct McsStringA
{
    /* Native copy */
    [SpecialName]
    public static unsafe void CopyFrom(McsStringA* target, McsStringA* source)
    {
        Module1.CopyStringA(target, source);
    }

    /* Native destructor */
    [SpecialName]
    public static unsafe void Destroy(McsStringA* target)
    {
        Module1.DestroyStringA(target);
        return;
    }

    /// <summary>
    /// The single field fills the declared 8 bytes.
    /// </summary>
    private unsafe Int64 handle;

}
