/*
 * Opaque 24-byte native C++ class value whose members stay hidden from managed code.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[MiscellaneousBits(65)]
[DebugInfoInPDB]
[StructLayout(LayoutKind.Sequential, Size = 24)]
public struct RfElementTypeInfo
{
    private long data;
}
