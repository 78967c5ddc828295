/*
 * Holds one 64-bit value in an 8-byte struct whose copy goes through AssignFrom to
 * Module1.CopyResult and whose release goes through ReleaseHandle to Module1.ResetAda; both take
 * raw pointers, so callers need an unsafe context.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
[Microsoft.VisualC.MiscellaneousBits(64), Microsoft.VisualC.DebugInfoInPDB]
internal struct NativeSharedHandle
{
	private long m_value;

	[SpecialName] public static unsafe void AssignFrom(NativeSharedHandle *target, NativeSharedHandle *source)
	{ Module1.CopyResult(target, source); }
	[SpecialName] public static unsafe void ReleaseHandle(NativeSharedHandle *target)
	{ Module1.ResetAda(target); }
}
