using System;
using System.Collections.Generic;
using Pelvira.Geometry;

namespace Pelvira.Services
{
  /// <summary>Builds contours from geometry: its closed curves, and its open pieces joined end to end.</summary>
  public class ContourBuilder
  {
    /// <summary>The outer contour of the geometry: of the closed loops it holds or forms, the one of the largest area; null for none.</summary>
    public Polyline3d GetOuterContour(List<EntityGeometry> geometries)
    {
      Polyline3d outer = null;
      foreach (Polyline3d contour in Loops(geometries))
      {
        if (outer == null || Math.Abs(contour.GetArea()) > Math.Abs(outer.GetArea()))
          outer = contour;
      }
      return outer;
    }

    /// <summary>The outer contour of the geometry (the tolerance is the kernel's: ends meet when they are equal points).</summary>
    public Polyline3d GetOuterContour(List<EntityGeometry> geometries, double tolerance)
    {
      return GetOuterContour(geometries);
    }

    /// <summary>The inner contour around a point: of the closed loops the geometry holds or forms, the smallest that holds the point; null for none.</summary>
    public Polyline3d GetInnerContour(Point3d point, List<EntityGeometry> geometries)
    {
      Polyline3d inner = null;
      foreach (Polyline3d contour in Loops(geometries))
      {
        if (Holds(contour, point) && (inner == null || Math.Abs(contour.GetArea()) < Math.Abs(inner.GetArea())))
          inner = contour;
      }
      return inner;
    }

    /// <summary>Whether a closed contour holds a point (in the XY plane: the crossings of a ray along X).</summary>
    private static bool Holds(Polyline3d contour, Point3d point)
    {
      List<Point3d> pts = new List<Point3d>(contour.Points);
      bool inside = false;
      for (int i = 0, j = pts.Count - 1; i < pts.Count; j = i++)
      {
        if ((pts[i].Y > point.Y) != (pts[j].Y > point.Y)
            && point.X < (pts[j].X - pts[i].X) * (point.Y - pts[i].Y) / (pts[j].Y - pts[i].Y) + pts[i].X)
          inside = !inside;
      }
      return inside;
    }

    /// <summary>The closed loops of the geometry: its closed curves, and its open pieces joined end to end.</summary>
    private static List<Polyline3d> Loops(List<EntityGeometry> geometries)
    {
      List<List<Point3d>> loops = new List<List<Point3d>>();
      List<List<Point3d>> pieces = new List<List<Point3d>>();
      foreach (EntityGeometry geometry in geometries)
      {
        Curve3d curve = (object)geometry == null ? null : geometry.AsCurve();
        if ((object)curve != null)
          (curve.IsClosed() ? loops : pieces).Add(Points(curve));
      }
      while (pieces.Count > 0)
      {
        List<Point3d> chain = pieces[0];
        pieces.RemoveAt(0);
        for (int i = 0; i < pieces.Count && !chain[0].IsEqualTo(chain[chain.Count - 1]); i++)
        {
          List<Point3d> piece = pieces[i];
          if (piece[piece.Count - 1].IsEqualTo(chain[chain.Count - 1]))
            piece.Reverse();
          if (!piece[0].IsEqualTo(chain[chain.Count - 1]))
            continue;
          chain.AddRange(piece.GetRange(1, piece.Count - 1));
          pieces.RemoveAt(i);
          i = -1;
        }
        if (chain.Count > 2 && chain[0].IsEqualTo(chain[chain.Count - 1]))
          loops.Add(chain);
      }
      List<Polyline3d> contours = new List<Polyline3d>();
      foreach (List<Point3d> loop in loops)
      {
        Polyline3d contour = new Polyline3d(loop);
        contour.SetClosed(true);
        contours.Add(contour);
      }
      return contours;
    }

    /// <summary>The points of a curve: a polyline's vertices, a line's ends, other curves sampled in 16 steps.</summary>
    private static List<Point3d> Points(Curve3d curve)
    {
      Polyline3d polyline = curve as Polyline3d;
      if (polyline != null)
        return new List<Point3d>(polyline.Points);
      Interval range = curve.GetInterval();
      int steps = curve is LineSeg3d ? 1 : 16;
      List<Point3d> points = new List<Point3d>();
      for (int i = 0; i <= steps; i++)
        points.Add(curve.EvalPoint(range.Lower + range.Length * i / steps));
      return points;
    }
  }
}
