/*
 * Wraps one 64-bit handle in an 8-byte sequential struct that is copied and released only through
 * static pointer methods: AssignFrom passes target and source to Module1.AssignBstr, and
 * ReleaseHandle passes target to Module1.ResetBstr.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
[Microsoft.VisualC.DebugInfoInPDB, Microsoft.VisualC.MiscellaneousBits(64)]
internal struct BstrWrapper
{
	/// <summary>
	/// Size = 24 gives Data_t 24 bytes of storage, although its only declared field is an 8-byte
	/// long.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass]
	[Microsoft.VisualC.MiscellaneousBits(64), Microsoft.VisualC.DebugInfoInPDB]
	internal struct Data_t
	{ // size is 24
		private long m_value;
	}

	private long m_handle;

	[SpecialName] public static unsafe void AssignFrom(BstrWrapper *target, BstrWrapper *source)
	{ Module1.AssignBstr(target, source); }
	[SpecialName] public static unsafe void ReleaseHandle(BstrWrapper *target)
	{ Module1.ResetBstr(target); }
}
