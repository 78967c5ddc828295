/*
 * Wraps a native interval pointer with the same dispose pattern as the other geometry wrappers.
 * Dispose() and the finalizer both end in ReleaseUnmanaged, and Dispose() then suppresses
 * finalization.
 */
namespace Pelvira.Geometry
{
  using Pelvira;
  using Pelvira.Geometry;
  using System;
  using System.Runtime.ExceptionServices;
  using System.Runtime.InteropServices;
  using System.Runtime.Serialization;

  [Serializable]
  public partial class Interval : IDisposable, ISerializable, IMcSerializable
  {
    internal unsafe McGeInterval* m_pUmObj;
    private static int _MajorVersion;
    private static int _MinorVersion;

    static Interval()
    {
      _MinorVersion = 1;
      _MajorVersion = 1;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool operator !=(Interval obj, Interval obj2)
    {
      // This is the negation of ==, so the two operators agree as long as == alone decides
      // equality.
      return !(obj == obj2);
    }

    ~Interval()
    {
      this.Dispose(false);
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        this.ReleaseUnmanaged();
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

    private void Destroy()
    {
      this.ReleaseUnmanaged();
    }

    /// <summary>
    /// An ordinary internal method, not a conversion operator, that returns the stored pointer
    /// unchanged.
    /// </summary>
    internal unsafe McGeInterval* op_Implicit()
    {
      return this.m_pUmObj;
    }
  }
}
