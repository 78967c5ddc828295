/*
 * Opaque 40-byte native C++ class value whose members stay hidden from managed code.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(65)]
[StructLayout(LayoutKind.Sequential, Size = 40)]
public struct RfElementsSpecificationSection
{
    private long data;
}
