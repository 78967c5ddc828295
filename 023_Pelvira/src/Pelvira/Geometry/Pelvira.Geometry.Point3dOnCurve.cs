/*
 * Narrows the inherited point-entity wrapper to a point-on-curve one. The same stored pointer is
 * read back as a McGePointOnCurve3d, and a Curve3d converts implicitly into a new instance.
 */
namespace Pelvira.Geometry
{
  using Pelvira;
  using Pelvira.Geometry;
  using System;
  using System.Security;

  public partial class Point3dOnCurve : Point3dOnCurvEnt, ICloneable
  {
    internal unsafe McGePointOnCurve3d* op_Implicit()
    {
      return (McGePointOnCurve3d*) this.m_pUmObj;
    }

    internal unsafe Point3dOnCurve(McGePointOnCurve3d* extPnt, GeEntityDelFlag atDel) : base(atDel)
    {
      bool flag = false;
      try
      {
        if (extPnt == null)
        {
          throw new NullReferenceException("Исключение в конструкторе объекта типа " + base.GetType().ToString());
        }
        this.m_pUmObj = extPnt;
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

    /// <summary>
    /// Creates a new wrapper on every conversion through the constructor that takes a Curve3d.
    /// </summary>
    public static implicit operator Point3dOnCurve(Curve3d crv)
    {
      return new Point3dOnCurve(crv);
    }
  }
}
