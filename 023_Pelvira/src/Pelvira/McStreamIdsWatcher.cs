/*
 * Wraps a native stream id watcher, either one it creates and owns or one it only references, and
 * offers virtual hooks for ids read and written. m_bNeedReleaseWatcher records which case applies.
 * It is true after the public constructor and false for wrapped pointers, such as the one
 * ActiveWatcher returns.
 */
namespace Pelvira
{
  using System;
  using System.Runtime.ExceptionServices;
  using System.Runtime.InteropServices;
  using System.Security;
  using Pelvira;
  using Pelvira.Runtime;

  public partial class McStreamIdsWatcher : IDisposable
  {
    private unsafe MtStreamIdsWatcher* m_pWatcher;
    private bool m_bNeedReleaseWatcher;

    public unsafe McStreamIdsWatcher()
    {
      void* ptr = NativeMethods.New(0x20);
      bool flag = false;
      McStreamIdsWatcherCPP* ptrPtr;
      try
      {
        if (ptr != null)
        {
          // The native watcher receives this managed object. The 0x20-byte block is freed only if
          // construction throws.
          ptrPtr = NativeMethods.mcsStreamIdsWatcherCPP((McStreamIdsWatcherCPP*) ptr, this);
        }
        else
        {
          ptrPtr = null;
        }
        flag = true;
      }
      finally
      {
        if (!flag)
        {
          NativeMethods.Delete(ptr, 0x20);
        }
      }
      this.m_pWatcher = (MtStreamIdsWatcher*) ptrPtr;
      this.m_bNeedReleaseWatcher = true;
    }

    internal unsafe McStreamIdsWatcher(MtStreamIdsWatcher* pWatcher)
    {
      this.m_pWatcher = pWatcher;
      this.m_bNeedReleaseWatcher = false;
    }

    public static unsafe McStreamIdsWatcher ActiveWatcher
    {
      get
      {
        // Reads a pointer-sized value from the address held in activeWatcher and wraps it without
        // ownership. Each get makes a new wrapper.
        return new McStreamIdsWatcher((MtStreamIdsWatcher*) (*((long*) NativeMethods.activeWatcher.ToPointer())));
      }
    }

    /// <summary>
    /// Does nothing by default. The id is passed by ref so an override can replace it.
    /// </summary>
    public virtual void OnReadID(ref McObjectId id)
    {
    }

    public virtual void OnWriteID(McObjectId id)
    {
    }

    ~McStreamIdsWatcher()
    {
      this.Dispose(false);
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        this.Destroy();
      }
      else
      {
        this.ReleaseUnmanaged();
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
