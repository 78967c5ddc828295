/// <summary>
/// Eight bytes in sequential layout holding one long; copying goes from source to target through
/// Module1.wgr and destruction through Module1.wgs, both by raw pointer, so callers work on the
/// value's address.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
[global::Microsoft.VisualC.MiscellaneousBits(64)]
[global::Microsoft.VisualC.DebugInfoInPDB]
[global::System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeLongValue
{
	[global::System.Runtime.CompilerServices.SpecialName]
	public unsafe static void CopyFromValue(global::NativeLongValue* target, global::NativeLongValue* source)
	{
		global::Module1.wgr(target, source);
	}

	[global::System.Runtime.CompilerServices.SpecialName]
	public unsafe static void DestroyValue(global::NativeLongValue* target)
	{
		global::Module1.wgs(target);
	}

	private long m_value;
}
