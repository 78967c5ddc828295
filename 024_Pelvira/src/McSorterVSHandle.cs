internal partial class McSorterVSHandle : System.IDisposable
{
	/// <summary>
	/// Either value of disposing ends in aaya, so the flag only decides whether DisposeCore sits in
	/// between.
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
			this.aaya();
		}
	}

	public unsafe static implicit operator global::IMcVSSorter*(McSorterVSHandle handle)
	{
		return handle.Pointer;
	}

	private void DisposeCore()
	{
		this.aaya();
	}

	/// <summary>
	/// Calls the disposing path, then tells the runtime not to finalize this object afterwards.
	/// </summary>
	public unsafe void Dispose()
	{
		this.Dispose(true);
		global::System.GC.SuppressFinalize(this);
	}

	public unsafe global::IMcVSSorter* Pointer;
}
