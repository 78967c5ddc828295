/*
 * Opaque 8-byte native C++ class value, internal and so visible only inside this assembly.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace Reinforcements;

[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(65)]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct IEraseable
{
    private long data;
}
