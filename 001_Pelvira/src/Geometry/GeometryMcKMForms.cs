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

    /// <summary>Makes the plane the one through three points (its origin the middle one, as the constructor of three points).</summary>
    public Plane3d Set(Point3d pntU, Point3d origin, Point3d pntV)
    {
      return Set(origin, pntU - origin, pntV - origin);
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
    /// <summary>The box around the points, along the world's axes (so orthogonal either way); an empty array gives an empty box.</summary>
    public static BoundBlock Merge(Point3d[] points)
    {
      return Merge(points, true);
    }

    public static BoundBlock Merge(Point3d[] points, bool orthogonal)
    {
      BoundBlock box = new BoundBlock(orthogonal);
      for (int i = 0; i < points.Length; i++)
        box = i == 0 ? new BoundBlock(points[0], points[0]) : box.ExtendTo(points[i]);
      return box;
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

    /// <summary>Sets the arc's normal and the direction its angles are measured from (taken across the normal).</summary>
    public void SetAxes(Vector3d normal, Vector3d refVector)
    {
      GeArc arc = Arc;
      arc.Normal = normal.GetNormal();
      arc.RefVec = refVector.OrthoProjectTo(arc.Normal).GetNormal();
      if (arc.RefVec.IsZeroLength())
        arc.RefVec = arc.Normal.GetPerpendicularVector();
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

namespace Pelvira.Geometry
{
  // More of 008's forms: points on curves nearest a point or another curve, a point at a distance
  // and a derivative with a tolerance, an area with one, a line segment put in at an index, where
  // an elliptic arc meets a line, a text made with its place, direction and style or alignment.
  public partial class Curve3d
  {
    /// <summary>The curve's point nearest a point, as a point on the curve (always found).</summary>
    public bool GetClosestPointTo(Point3d pnt, out Point3dOnCurve pntOnCrv, Tolerance tol)
    {
      pntOnCrv = GetClosestPointTo(pnt, tol);
      return true;
    }

    public bool GetPointAtDist(double distance, ref Point3d point, Tolerance tol)
    {
      return GetPointAtDist(distance, ref point);
    }

    public bool GetFirstDeriv(double param, ref Vector3d deriv, Tolerance tol)
    {
      return GetFirstDeriv(param, ref deriv);
    }
  }

  public unsafe partial class Polyline3d
  {
    public double GetArea(Tolerance tol)
    {
      return GetArea();
    }

    public partial class SegmentDataOfPolyline
    {
      /// <summary>Puts a line segment in at an index, with no widths.</summary>
      public bool AddSegmentAt(uint index, LineSeg3d line)
      {
        return AddSegmentAt(index, line, 0.0, 0.0, Tolerance.Global);
      }
    }
  }

  public partial class EllipArc3d
  {
    /// <summary>The points (none, one or two) where the line meets the arc, in the arc's plane.</summary>
    public bool IntersectWith(LineEnt3d line, ref int intn, ref Point3d p1, ref Point3d p2)
    {
      List<GeIntersect.Hit> hits = new GeCurveCurveInt(Crv, line.Crv, Normal, Tolerance.Global.EqualPoint).Hits;
      intn = Math.Min(hits.Count, 2);
      if (intn > 0)
        p1 = hits[0].Point;
      if (intn > 1)
        p2 = hits[1].Point;
      return intn > 0;
    }
  }

  public partial class TextGeom
  {
    /// <summary>A text at a point along a direction, in a text style at a height.</summary>
    public TextGeom(string text, Point3d origin, Vector3d direction, string textStyle, double height) : this()
    {
      Text = text;
      Origin = origin;
      Direction = direction;
      TextStyle = textStyle;
      Height = height;
    }

    /// <summary>A text at a point along a direction, aligned to the point as given.</summary>
    public TextGeom(string text, Point3d origin, Vector3d direction, HorizTextAlign horizAlign, VertTextAlign vertAlign) : this()
    {
      Text = text;
      Origin = origin;
      Direction = direction;
      HorizAlign = horizAlign;
      VertAlign = vertAlign;
    }
  }

  public partial struct Matrix3d
  {
    /// <summary>The move by a vector (a displacement), as a vector cast to a transform gives it.</summary>
    public static explicit operator Matrix3d(Vector3d offset)
    {
      return Displacement(offset);
    }
  }

  public partial class PlaneEnt3d
  {
    /// <summary>Whether a line runs parallel to the plane (across its normal).</summary>
    public bool IsParallelTo(LineEnt3d line)
    {
      return line.Direction.IsPerpendicularTo(Normal);
    }
  }

  public partial class NurbCurve3d
  {
    /// <summary>The knots of the curve.</summary>
    public GeomKnotVector Knots
    {
      get { return new GeomKnotVector(Nurbs.Knots.ToArray()); }
    }

    /// <summary>A fit point of the curve; false when it has none at the index.</summary>
    public bool GetFitPointAt(int idx, ref Point3d point)
    {
      if (idx < 0 || idx >= NumFitPoints)
        return false;
      point = GetFitPointAt(idx);
      return true;
    }

    /// <summary>Trims the curve to the parameters between two (its knots and points kept).</summary>
    public bool HardTrimByParams(double newStartParam, double newEndParam)
    {
      Attach(Nurbs.Sub(newStartParam, newEndParam));
      return true;
    }

    /// <summary>
    /// A simpler curve the spline comes to within the tolerance: the line segment between its
    /// ends when all its control points lie on it, else null (no simpler curve).
    /// </summary>
    public Curve3d Simplify(Tolerance tol)
    {
      LineSeg3d chord = new LineSeg3d(StartPoint, EndPoint);
      if (chord.Length <= tol.EqualPoint)
        return null;
      foreach (Point3d p in Nurbs.ControlPoints)
        if (chord.GetClosestPointTo(p).Point().DistanceTo(p) > tol.EqualPoint)
          return null;
      return chord;
    }
  }

  public partial class EntityGeometry
  {
    /// <summary>The point of the shape held nearest to pnt; bBounded asks it within a face's bounds, which the kernel stand-in measures to either way.</summary>
    public Point3d GetClosestPointTo(Point3d pnt, bool bBounded)
    {
      return GetClosestPointTo(pnt, Tolerance.Global);
    }

    /// <summary>A cone where an entity geometry is wanted: a geometry holding a copy.</summary>
    public static implicit operator EntityGeometry(Cone cone)
    {
      return (object)cone == null ? null : new EntityGeometry(cone);
    }

    /// <summary>A cylinder where an entity geometry is wanted: a geometry holding a copy.</summary>
    public static implicit operator EntityGeometry(Cylinder cylinder)
    {
      return (object)cylinder == null ? null : new EntityGeometry(cylinder);
    }
  }

  /// <summary>
  /// The forms with out where the core has ref, or ref where it has out, in which 008 calls them
  /// (the instance forms are tried first, so these only take the other kind of argument).
  /// </summary>
  public static class McKMArgumentForms
  {
    public static Point3d EvalPoint(this Curve3d curve, double param, int numDeriv, out List<Vector3d> derivatives)
    {
      derivatives = null;
      return curve.EvalPoint(param, numDeriv, ref derivatives);
    }

    public static bool GetFirstDeriv(this Curve3d curve, double param, out Vector3d deriv, Tolerance tol)
    {
      deriv = new Vector3d();
      return curve.GetFirstDeriv(param, ref deriv);
    }

    public static bool GetFirstDeriv(this Curve3d curve, Point3d pnt, out Vector3d deriv, Tolerance tol)
    {
      deriv = new Vector3d();
      return curve.GetFirstDeriv(pnt, ref deriv);
    }

    public static bool IntersectWith(this PlaneEnt3d plane, LineEnt3d line, ref Point3d pnt)
    {
      return plane.IntersectWith(line, out pnt);
    }

    public static bool GetEnumerable<T>(this McStream stream, ref T e) where T : Enum
    {
      return stream.GetEnumerable(out e);
    }

    public static bool GetVersion(this McStream stream, ref short majorVersion, ref short minorVersion)
    {
      return stream.GetVersion(out majorVersion, out minorVersion);
    }
  }
}
