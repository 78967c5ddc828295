/*
 * Base wrapper that pairs a native geometry pointer with an ownership flag. Both Dispose() and the
 * finalizer release it through the single Dispose(bool) path. Subclasses store their typed native
 * pointer in the shared untyped m_pUmObj and read it back with their own op_Implicit casts.
 */
namespace Pelvira.Geometry
{
  using Pelvira;
  using Pelvira.Geometry;
  using System;
  using System.Runtime.Serialization;
  using System.Runtime.InteropServices;
  using System.Security;
  using System.Runtime.ExceptionServices;

  [Serializable]
  public partial class GeEntity3d : IDisposable, ISerializable, ICloneable, IMcSerializable
  {
    private static int _MajorVersion;
    private static int _MinorVersion;
    internal unsafe void* m_pUmObj;
    internal GeEntityDelFlag m_bAutoDelete;
    /// <summary>
    /// Set by SetSourceGeomOwner. Holding the reference here keeps that object reachable for as
    /// long as this wrapper is.
    /// </summary>
    protected object m_pExtGeomCnt;

    static GeEntity3d()
    {
      _MinorVersion = 1;
      _MajorVersion = 1;
    }

    protected unsafe GeEntity3d(SerializationInfo info, StreamingContext context)
    {
      this.m_bAutoDelete = GeEntityDelFlag.kOwnIt;
      this.m_pUmObj = null;
    }

    internal unsafe GeEntity3d(McGeEntity3d* pOutObj, GeEntityDelFlag atDel)
    {
      this.m_bAutoDelete = atDel;
      this.m_pExtGeomCnt = null;
      // The ownership flag is stored before the null check. If this throws, the finalizer still
      // runs on the partly built object, with m_pUmObj still null.
      if (pOutObj == null)
      {
        throw new NullReferenceException("Исключение в конструкторе объекта типа " + base.GetType().ToString());
      }
      this.m_pUmObj = pOutObj;
    }

    internal unsafe GeEntity3d(GeEntityDelFlag atDel)
    {
      this.m_bAutoDelete = atDel;
      this.m_pExtGeomCnt = null;
      this.m_pUmObj = null;
    }

    internal void SetSourceGeomOwner(object obj)
    {
      this.m_pExtGeomCnt = obj;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(object obj)
    {
      if ((obj != null) && typeof(GeEntity3d).IsAssignableFrom(obj.GetType()))
      {
        GeEntity3d entity = obj as GeEntity3d;
        // The cast to object keeps this check from calling the overloaded == operator, which the
        // return below uses for the real comparison.
        if ((object) entity == null)
        {
          return false;
        }
        return (this == entity);
      }
      return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool operator !=(GeEntity3d obj, GeEntity3d obj2)
    {
      // This is the negation of ==, so the two operators agree as long as == alone decides
      // equality.
      return !(obj == obj2);
    }

    ~GeEntity3d()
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
      // Suppressing finalization after the explicit release keeps the finalizer from releasing a
      // second time.
      GC.SuppressFinalize(this);
    }

    private void Destroy()
    {
      this.ReleaseUnmanaged();
    }

    internal unsafe McGeEntity3d* op_Implicit()
    {
      return (McGeEntity3d*) this.m_pUmObj;
    }
  }
}
