/*
 * Wraps a native surface pointer in the shared GeEntity3d slot. Pointer construction rejects null
 * and disposes the base if storing fails. The deserialization constructor starts with no surface
 * and ownership set to kOwnIt.
 */
namespace Pelvira.Geometry
{
  using Pelvira;
  using Pelvira.Geometry;
  using System;
  using System.Runtime.Serialization;
  using System.Security;

  [Serializable]
  public class SurfaceEnt3d : GeEntity3d, ICloneable
  {
    internal unsafe SurfaceEnt3d(SerializationInfo info, StreamingContext context) : base(GeEntityDelFlag.kOwnIt)
    {
      bool flag = false;
      try
      {
        this.m_pUmObj = null;
        flag = true;
      }
      finally
      {
        if (!flag)
        {
          base.Dispose(true);
        }
      }
    }

    internal unsafe SurfaceEnt3d(McGeSurface* extSrf, GeEntityDelFlag atDel) : base(atDel)
    {
      bool flag = false;
      try
      {
        if (extSrf == null)
        {
          throw new NullReferenceException("Исключение в конструкторе объекта типа " + base.GetType().ToString());
        }
        this.m_pUmObj = extSrf;
        flag = true;
      }
      finally
      {
        if (!flag)
        {
          base.Dispose(true);
        }
      }
    }

    internal SurfaceEnt3d(GeEntityDelFlag atDel) : base(atDel)
    {
    }

    /// <summary>
    /// This cast is correct only while m_pUmObj holds the McGeSurface pointer that was given to the
    /// constructor.
    /// </summary>
    internal unsafe McGeSurface* op_Implicit()
    {
      return (McGeSurface*) this.m_pUmObj;
    }
  }
}
