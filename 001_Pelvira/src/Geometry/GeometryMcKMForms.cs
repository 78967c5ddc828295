using System;
using System.Collections.Generic;
using Pelvira.Engine;

namespace Pelvira.Geometry
{
  // The forms in which 008 calls the geometry and that no file held: where a line crosses a plane,
  // a plane through three points, the nearest points of two curves at the default tolerance, a
  // text or a cone held as an entity geometry.
  public partial class LineEnt3d
  {
    /// <summary>The point of this line nearest the line through a point along a direction (the point projected onto this line along the direction, where they cross).</summary>
    public Point3d ProjClosestPointTo(Point3d pnt, Vector3d projectDirection)
    {
      Vector3d u = Direction, v = projectDirection.GetNormal(), w = PointOnLine - pnt;
      double b = u.DotProduct(v), d = u.DotProduct(w), e = v.DotProduct(w), denom = 1.0 - b * b;
      if (Math.Abs(denom) < 1e-12)
        return ClosestPointTo(pnt);
      return PointOnLine + u * ((b * e - d) / denom);
    }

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

  public partial class Line3d
  {
    /// <summary>The unbounded line along the X axis through the origin.</summary>
    public Line3d()
      : this(Point3d.Origin, Vector3d.XAxis)
    {
    }

    /// <summary>Moves the line through a point along a direction.</summary>
    public void Set(Point3d pnt, Vector3d vec)
    {
      GeLine line = (GeLine)Crv;
      line.Origin = pnt;
      line.Dir = vec.GetNormal();
    }
  }

  public partial class LineSeg3d
  {
    /// <summary>Whether the segment has no length (its ends are the same point).</summary>
    public bool Degenerated
    {
      get { return StartPoint.IsEqualTo(EndPoint); }
    }

    /// <summary>A copy of a segment.</summary>
    public LineSeg3d(LineSeg3d seg)
      : this(seg.StartPoint, seg.EndPoint)
    {
    }
  }

  public partial class Curve3d
  {
    /// <summary>The length of the curve between two parameters (the tolerance is the kernel's).</summary>
    public double Length(double fromParam, double toParam, double tol)
    {
      return Length(fromParam, toParam);
    }

    /// <summary>The trimmed offset of the curve in a plane (the extension kind given before the plane's normal).</summary>
    public List<Curve3d> GetTrimmedOffset(double distance, GeOffsetCrvExtType extType, Vector3d planeNormal, Tolerance tol)
    {
      return GetTrimmedOffset(distance, planeNormal, extType, tol);
    }

    /// <summary>The foot of the normal from the point to the curve, at the default tolerance.</summary>
    public bool GetNormalPoint(Point3d point, out Point3dOnCurve pointOnCurve)
    {
      return GetNormalPoint(point, out pointOnCurve, Tolerance.Global);
    }
  }

  public unsafe partial class Polyline3d
  {
    /// <summary>Whether the polyline is well formed, at the default tolerance.</summary>
    public bool IsOk()
    {
      return IsOk(Tolerance.Global);
    }

    public partial class VertexDataOfPolyline
    {
      /// <summary>Adds a vertex at the end (joined by a plain segment at the default tolerance unless fAutoLinkNurbs).</summary>
      public bool AddVertex(Pline3dVertex vrt, bool fAutoLinkNurbs)
      {
        return AddVertex(vrt, fAutoLinkNurbs, Tolerance.Global);
      }

      /// <summary>Chamfers the corner at a vertex: from dist1 back along the segment before it to dist2 along the one after it.</summary>
      public bool MakeChamferAtVertex(int idxVert, double dist1, double dist2)
      {
        return Module1.ChamferAtVertex((mcsPline3d*)owner.m_pUmObj, idxVert, dist1, dist2);
      }

      /// <summary>Adds a vertex at the end, with the bulge of the segment after it.</summary>
      public bool AddVertex(Point3d point, double bulge)
      {
        return owner.AddVertexAt(owner.NumberOfVertices, point, bulge, 0.0, 0.0);
      }

      /// <summary>Inserts a point as a vertex at an index, joined by plain segments, at the default tolerance.</summary>
      public bool AddVertexAt(uint index, Point3d point)
      {
        return AddVertexAt(index, new Pline3dVertex(point));
      }

      /// <summary>Inserts a vertex at an index, joined by plain segments, at the default tolerance.</summary>
      public bool AddVertexAt(uint index, Pline3dVertex vrt)
      {
        return AddVertexAt(index, vrt, false, Tolerance.Global);
      }
    }

    public partial class SegmentDataOfPolyline
    {
      /// <summary>The index of the segment nearest a point and its curve (null when there is none).</summary>
      public int GetNearestSegment(out Curve3d nearest, Point3d pickPoint, Tolerance tol)
      {
        int index = GetNearestSegment(pickPoint, tol);
        nearest = index < 0 ? null : GetSegAt((uint)index);
        return index;
      }

      public int GetNearestSegment(out Curve3d nearest, Point3d pickPoint)
      {
        return GetNearestSegment(out nearest, pickPoint, Tolerance.Global);
      }

      /// <summary>The curve of a segment (read only), its tangents as they are.</summary>
      public Curve3d GetSegAt(uint index)
      {
        return GetSegAt(index, false);
      }
    }
  }

  public sealed unsafe partial class BoundBlock
  {
    /// <summary>The box holding all the boxes, along its first box's axes.</summary>
    public static BoundBlock Merge(BoundBlock[] blocks)
    {
      return Merge(blocks, false);
    }

    /// <summary>The sphere around the box: at its centre, through its corners.</summary>
    public Sphere AsSphere()
    {
      Point3d center = Center;
      return new Sphere(center, center.DistanceTo(GetMinimumPoint()));
    }

    /// <summary>Sets a flat box: a base point and the vectors of its two sides.</summary>
    public void Set(Point3d basePoint, Vector3d dir1, Vector3d dir2)
    {
      Set(basePoint, dir1, dir2, new Vector3d());
    }
  }

  /// <summary>The entity geometry of a polyline.</summary>
  public class PolylineGeometry : EntityGeometry
  {
    public PolylineGeometry(Polyline3d polyline)
      : base(polyline)
    {
    }
  }

  /// <summary>A coordinate system held as an entity geometry (an object's axes drawn as one piece): the kernel stand-in makes none.</summary>
  public class CoordSystem3d : EntityGeometry
  {
  }

  public partial class CircArc3d
  {
    /// <summary>The plane of the arc: through its centre, across its normal.</summary>
    public Plane3d Plane
    {
      get { return new Plane3d(Center, Normal); }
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
    /// <summary>How much the geometry is seen: 1 opaque, 0 not at all (1 less its transparency).</summary>
    public double Visibility
    {
      get { return 1.0 - Transparency; }
      set { Transparency = 1.0 - value; }
    }

    /// <summary>The point of the point, curve or plane held nearest to pnt, at the default tolerance.</summary>
    public Point3d GetClosestPointTo(Point3d pnt)
    {
      return GetClosestPointTo(pnt, Tolerance.Global);
    }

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
