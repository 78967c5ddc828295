internal partial class IfcEntityHandle : System.IDisposable
{
	/// <summary>
	/// Both branches end in aasr, directly or through DisposeCore, so explicit disposal and the
	/// false path release the same way.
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
			this.aasr();
		}
	}

	public unsafe static implicit operator global::IMcIfcEntityImpl*(IfcEntityHandle handle)
	{
		return handle.Pointer;
	}

	private void DisposeCore()
	{
		this.aasr();
	}

	public unsafe void Dispose()
	{
		this.Dispose(true);
		// Keeps the runtime from finalizing an object already released by the call above.
		global::System.GC.SuppressFinalize(this);
	}

	public unsafe global::IMcIfcEntityImpl* Pointer;
}
