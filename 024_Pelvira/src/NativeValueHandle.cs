/*
 * Holds one 64-bit value in an 8-byte struct whose copy goes through AssignFrom to
 * Module1.AssignValueHandle and whose release goes through ReleaseHandle to Module1.ResetAcx; both
 * work on raw pointers inside an unsafe context.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
[Microsoft.VisualC.DebugInfoInPDB, Microsoft.VisualC.MiscellaneousBits(64)]
internal struct NativeValueHandle
{
	private long m_value;

	[SpecialName] public static unsafe void AssignFrom(NativeValueHandle *target, NativeValueHandle *source)
	{ Module1.AssignValueHandle(target, source); }
	[SpecialName] public static unsafe void ReleaseHandle(NativeValueHandle *target)
	{ Module1.ResetAcx(target); }
}
