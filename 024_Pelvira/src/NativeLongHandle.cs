/// <summary>
/// An eight-byte value in sequential layout around one long, whose copy and destroy steps are left
/// to native code: CopyFromHandle passes target and source pointers to Module1.wgv, and
/// DestroyHandle passes the target to Module1.wgw.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
[global::Microsoft.VisualC.MiscellaneousBits(64)]
[global::Microsoft.VisualC.DebugInfoInPDB]
[global::System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeLongHandle
{
	[global::System.Runtime.CompilerServices.SpecialName]
	public unsafe static void CopyFromHandle(global::NativeLongHandle* target, global::NativeLongHandle* source)
	{
		global::Module1.wgv(target, source);
	}

	[global::System.Runtime.CompilerServices.SpecialName]
	public unsafe static void DestroyHandle(global::NativeLongHandle* target)
	{
		global::Module1.wgw(target);
	}

	private long m_value;
}
