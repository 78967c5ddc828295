/*
 * Opaque 80-byte native C++ class value marked not CLS-compliant, so managed code sees only its
 * size.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace Pelvira.Symbols.Specification;

[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
[CLSCompliant(false)]
[StructLayout(LayoutKind.Sequential, Size = 80)]
public struct McSpecAUnitsTreeCtrl
{
    private long data;
}
