/*
 * Five native structs in namespace std that each expose one static CopyFrom, which hands a target
 * and a source pointer to its own Module1 routine: ssw, stg, stk, svf and suf in turn. None
 * declares a field or a size here, and callers pass addresses, so the copy works on native memory.
 */
namespace std
{
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::Microsoft.VisualC.DebugInfoInPDB]
	[global::Microsoft.VisualC.MiscellaneousBits(64)]
	internal struct NativeCopyHolderA
	{
		/// <summary>
		/// Target comes first and source second, an order shared by all five CopyFrom methods.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public unsafe static void CopyFrom(global::std.NativeCopyHolderA* target, global::std.NativeCopyHolderA* source)
		{
			global::Module1.ssw(target, source);
		}
	}

	[global::Microsoft.VisualC.MiscellaneousBits(64)]
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::Microsoft.VisualC.DebugInfoInPDB]
	internal struct NativeCopyHolderB
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		public unsafe static void CopyFrom(global::std.NativeCopyHolderB* target, global::std.NativeCopyHolderB* source)
		{
			global::Module1.stg(target, source);
		}
	}

	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::Microsoft.VisualC.DebugInfoInPDB]
	[global::Microsoft.VisualC.MiscellaneousBits(64)]
	internal struct NativeCopyHolderC
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		public unsafe static void CopyFrom(global::std.NativeCopyHolderC* target, global::std.NativeCopyHolderC* source)
		{
			global::Module1.stk(target, source);
		}
	}

	[global::Microsoft.VisualC.DebugInfoInPDB]
	[global::Microsoft.VisualC.MiscellaneousBits(64)]
	[global::System.Runtime.CompilerServices.NativeCppClass]
	internal struct NativeCopyHolderD
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		public unsafe static void CopyFrom(global::std.NativeCopyHolderD* target, global::std.NativeCopyHolderD* source)
		{
			// Like the others, passes both pointers on unchanged with no null check.
			global::Module1.svf(target, source);
		}
	}

	[global::Microsoft.VisualC.MiscellaneousBits(64)]
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::Microsoft.VisualC.DebugInfoInPDB]
	internal struct NativeCopyHolderE
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		public unsafe static void CopyFrom(global::std.NativeCopyHolderE* target, global::std.NativeCopyHolderE* source)
		{
			// The last of the five, forwarding to suf in the same target-then-source order.
			global::Module1.suf(target, source);
		}
	}
}
