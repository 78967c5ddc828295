using System.Collections.Generic;
using Pelvira.Engine;

namespace Pelvira.Geometry
{
  // The forms in which 008 calls the geometry and that no file held: where a line crosses a plane,
  // a plane through three points, the nearest points of two curves at the default tolerance, a
  // text or a cone held as an entity geometry.
  public partial class LineEnt3d
  {
    /// <summary>Where the line (within its bounds) crosses the plane.</summary>
    public bool IntersectWith(PlaneEnt3d plane, out Point3d pnt)
    {
      return plane.IntersectWith(this, out pnt);
    }
  }

  public partial class Plane3d
  {
    /// <summary>The plane through three points: its origin the middle one, its axes towards the two others.</summary>
    public Plane3d(Point3d pntU, Point3d origin, Point3d pntV)
      : this(origin, pntU - origin, pntV - origin)
    {
    }
  }

  public partial class Curve3d
  {
    /// <summary>The point of this curve nearest the other curve, and the other's point near it.</summary>
    public Point3d ClosestPointTo(Curve3d curve, out Point3d pntOnOtherCrv)
    {
      return ClosestPointTo(curve, out pntOnOtherCrv, Tolerance.Global);
    }
  }

  public partial class Cone
  {
    internal unsafe SphereUtils.mcsCone op_Implicit()
    {
      return (SphereUtils.mcsCone)m_pUmObj;
    }
  }

  public partial class EntityGeometry
  {
    /// <summary>A text where an entity geometry is wanted: a geometry holding a copy.</summary>
    public static implicit operator EntityGeometry(TextGeom text)
    {
      return (object)text == null ? null : new EntityGeometry(text);
    }

    /// <summary>A geometry holding a copy of a cone.</summary>
    public unsafe EntityGeometry(Cone obj)
    {
      m_bAutoDelete = true;
      McsEntityGeometry* memory = (McsEntityGeometry*)Kernel.Allocate(64ul);
      this.m_pUmObj = Kernel.ConstructEntityGeometry(memory, (obj ?? new Cone()).op_Implicit());
      System.GC.KeepAlive(this);
    }
  }
}
