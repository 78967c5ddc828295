/*
 * An 8-byte value with explicit layout and no declared fields; Module1.CopyUid does the copying,
 * and no destructor is defined.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Explicit, Size = 8)]
internal struct MCSUID
{
    /* Native copy */
    [SpecialName]
    public static unsafe void CopyFrom(MCSUID* target, MCSUID* source)
    {
        Module1.CopyUid(target, source);
        return;
    }

}
