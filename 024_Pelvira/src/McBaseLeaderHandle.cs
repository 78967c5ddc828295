/*
 * Holds the IMcBaseLeader pointer that McBaseLeader.GetImpObj reads from a temporary handle. The
 * pointer can be taken through the implicit conversion or through op_MemberSelection, and disposal
 * ends in ReleasePointer.
 */
using System;
using System.Runtime.InteropServices;

internal partial class McBaseLeaderHandle : IDisposable
{
    public unsafe IMcBaseLeader* BaseLeaderPtr;
    public unsafe McBaseLeaderHandle()
    {
        // The parameterless constructor starts BaseLeaderPtr at null, so converting such a handle
        // yields null.
        this.BaseLeaderPtr = (global::IMcBaseLeader*)global::System.IntPtr.Zero.ToPointer();
    }
    private void DestroyHandle()
    {
        this.ReleasePointer();
    }
    /// <summary>
    /// An ordinary static method that gives the same result as the implicit conversion.
    /// </summary>
    public unsafe static IMcBaseLeader* op_MemberSelection(McBaseLeaderHandle handle)
    {
        return handle.BaseLeaderPtr;
    }
    public unsafe static implicit operator IMcBaseLeader*(McBaseLeaderHandle handle)
    {
        return handle.BaseLeaderPtr;
    }
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (!disposing)
        {
            this.ReleasePointer();
            return;
        }
        this.DestroyHandle();
    }
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
