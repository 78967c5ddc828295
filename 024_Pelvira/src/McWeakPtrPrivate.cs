/*
 * Opaque 32-byte native C++ class value, and StructLayout Size pads the lone long field out to 32
 * bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[NativeCppClass]
[MiscellaneousBits(64)]
[DebugInfoInPDB]
[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct McWeakPtrPrivate
{
    private long data;
}
