/*
 * Opaque 32-byte native C++ class value whose members stay hidden from managed code.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(65)]
[StructLayout(LayoutKind.Sequential, Size = 32)]
public struct RfSteelTypeInfo
{
    private long data;
}
