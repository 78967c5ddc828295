internal partial class McEntityEViewHandle : System.IDisposable
{
	/// <summary>
	/// Either flag leads to aayc, through DisposeCore when true and directly when false, so both
	/// paths release the same way.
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
			this.aayc();
		}
	}

	/// <summary>
	/// Lets a handle stand in for an IMcEntityEView pointer by reading Pointer; converting a null
	/// handle throws.
	/// </summary>
	public unsafe static implicit operator global::IMcEntityEView*(McEntityEViewHandle handle)
	{
		return handle.Pointer;
	}

	private void DisposeCore()
	{
		this.aayc();
	}

	public unsafe void Dispose()
	{
		this.Dispose(true);
		global::System.GC.SuppressFinalize(this);
	}

	public unsafe global::IMcEntityEView* Pointer;
}
