/*
 * Opaque 24-byte native C++ class value that managed code can pass around but not inspect.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(65)]
[StructLayout(LayoutKind.Sequential, Size = 24)]
public struct RfSteelSpecificationSection
{
    private long data;
}
