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
      Polyline3d outer = null;
      foreach (List<Point3d> loop in loops)
      {
        Polyline3d contour = new Polyline3d(loop);
        contour.SetClosed(true);
        if (outer == null || Math.Abs(contour.GetArea()) > Math.Abs(outer.GetArea()))
          outer = contour;
      }
      return outer;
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
