internal partial class McEntitySectionHandle : System.IDisposable
{
	/// <summary>
	/// True goes through DisposeCore and false calls aaye directly; both reach aaye, so the flag
	/// changes nothing here.
	/// </summary>
	[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			this.DisposeCore();
		}
		else
		{
			this.aaye();
		}
	}

	public unsafe static implicit operator global::IMcEntitySection*(McEntitySectionHandle handle)
	{
		return handle.Pointer;
	}

	private void DisposeCore()
	{
		this.aaye();
	}

	/// <summary>
	/// Runs the disposing path, then suppresses finalization so the runtime does not finalize the
	/// object after this release.
	/// </summary>
	public unsafe void Dispose()
	{
		this.Dispose(true);
		global::System.GC.SuppressFinalize(this);
	}

	public unsafe global::IMcEntitySection* Pointer;
}
