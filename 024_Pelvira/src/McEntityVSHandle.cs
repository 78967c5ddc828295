internal partial class McEntityVSHandle : System.IDisposable
{
	/// <summary>
	/// Both branches call aaxx, one through DisposeCore, so disposal and the false path behave the
	/// same.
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
			this.aaxx();
		}
	}

	/// <summary>
	/// Converts the handle to its IMcEntityVS pointer by returning Pointer; converting a null
	/// handle throws.
	/// </summary>
	public unsafe static implicit operator global::IMcEntityVS*(McEntityVSHandle handle)
	{
		return handle.Pointer;
	}

	private void DisposeCore()
	{
		this.aaxx();
	}

	public unsafe void Dispose()
	{
		this.Dispose(true);
		global::System.GC.SuppressFinalize(this);
	}

	public unsafe global::IMcEntityVS* Pointer;
}
