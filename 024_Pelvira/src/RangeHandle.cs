internal partial class RangeHandle : System.IDisposable
{
	/// <summary>
	/// Both branches reach aaso, the true one by way of DisposeCore, so release is the same either
	/// way.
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
			this.aaso();
		}
	}

	/// <summary>
	/// Hands out Pointer wherever an IMcRange pointer is wanted; converting a null handle throws.
	/// </summary>
	public unsafe static implicit operator global::IMcRange*(RangeHandle handle)
	{
		return handle.Pointer;
	}

	private void DisposeCore()
	{
		this.aaso();
	}

	public unsafe void Dispose()
	{
		this.Dispose(true);
		global::System.GC.SuppressFinalize(this);
	}

	public unsafe global::IMcRange* Pointer;
}
