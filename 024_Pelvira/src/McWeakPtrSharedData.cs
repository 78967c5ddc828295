/*
 * Opaque 32-byte native C++ class value whose members stay hidden from managed code.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[NativeCppClass]
[MiscellaneousBits(64)]
[DebugInfoInPDB]
[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct McWeakPtrSharedData
{
    private long data;
}
