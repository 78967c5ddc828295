/*
 * Opaque 8-byte native C++ class value, so managed code sees only its size.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[NativeCppClass]
[MiscellaneousBits(65)]
[DebugInfoInPDB]
[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct IXMLSettings
{
    private long data;
}
