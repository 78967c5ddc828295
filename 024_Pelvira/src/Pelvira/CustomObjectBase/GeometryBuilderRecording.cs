using System.Collections.Generic;
using System.Drawing;
using Pelvira.Geometry;

namespace Pelvira.CustomObjectBase
{
  // The drawing of an entity (OnDraw): the host stand-in has no renderer, so the builder keeps
  // what is drawn, each piece with the attributes current when it was drawn.
  public partial class GeometryBuilder
  {
    /// <summary>A piece drawn: its geometry, marker and attributes.</summary>
    public sealed class Primitive
    {
      public object Geometry;
      public int GSMarker;
      public Color Color;
      public int LineWidth;
      public int LineType;
      public double LineTypeScale;
      public double Width;
    }

    private readonly List<Primitive> m_drawn = new List<Primitive>();

    public GeometryBuilder()
    {
      LineTypeScale = 1.0;
    }

    public Color Color { get; set; }

    public int LineWidth { get; set; }

    public int LineType { get; set; }

    public double LineTypeScale { get; set; }

    /// <summary>Whether the pieces are drawn in the 3D view.</summary>
    public bool Is3d { get; set; }

    /// <summary>What was drawn since the last Clear.</summary>
    public IList<Primitive> Drawn { get { return m_drawn.AsReadOnly(); } }

    public void Clear()
    {
      m_drawn.Clear();
    }

    private void Add(object geometry, int gsMarker, double width)
    {
      m_drawn.Add(new Primitive { Geometry = geometry, GSMarker = gsMarker, Color = Color, LineWidth = LineWidth, LineType = LineType, LineTypeScale = LineTypeScale, Width = width });
    }

    public void DrawGeometry(EntityGeometry geom)
    {
      DrawGeometry(geom, -1);
    }

    public void DrawGeometry(EntityGeometry geom, int gsMarker)
    {
      Add(geom, gsMarker, 0);
    }

    /// <summary>Draws a line of a width (0 for a thin one), its pieces marked with gsMarker (-1 for none).</summary>
    public void DrawLine(Point3d start, Point3d end, double globalWidth, int gsMarker)
    {
      Add(new[] { start, end }, gsMarker, globalWidth);
    }

    public void DrawPolyline(Polyline3d polyline)
    {
      DrawPolyline(polyline, -1);
    }

    public void DrawPolyline(Polyline3d polyline, int gsMarker)
    {
      Add(polyline, gsMarker, 0);
    }

    /// <summary>Draws a point that is shown but not plotted.</summary>
    public void PointNotPrinted(Point3d point, int gsMarker)
    {
      Add(point, gsMarker, 0);
    }

    /// <summary>Draws the hatch of a closed contour (its pattern's angle and spacing, crossed when patternDouble).</summary>
    public void Hatch(Polyline3d contour, double angle, double spacing, bool patternDouble, int gsMarker)
    {
      Add(new Hatch(contour, angle, spacing, patternDouble), gsMarker, 0);
    }

    public void DrawArrow(Point3d point, Vector3d direction, Arrows type, double size, int gsMarker)
    {
      Add(new Arrow(point, direction, type, size, 0.0), gsMarker, 0);
    }

    /// <summary>
    /// What was drawn as entity geometry (geometry, curves, hatches, points and lines), each with
    /// its marker, colour, line weight and line type; arrows and images are left out.
    /// </summary>
    public List<EntityGeometry> GetContainer()
    {
      List<EntityGeometry> container = new List<EntityGeometry>();
      foreach (Primitive drawn in m_drawn)
      {
        EntityGeometry geom = drawn.Geometry as EntityGeometry;
        if (drawn.Geometry is Curve3d)
          geom = new EntityGeometry((Curve3d)drawn.Geometry);
        else if (drawn.Geometry is Hatch)
          geom = new EntityGeometry((Hatch)drawn.Geometry);
        else if (drawn.Geometry is Point3d)
          geom = new EntityGeometry((Point3d)drawn.Geometry);
        else if (drawn.Geometry is Point3d[])
          geom = new EntityGeometry(new LineSeg3d(((Point3d[])drawn.Geometry)[0], ((Point3d[])drawn.Geometry)[1]));
        else if (geom != null)
          geom = new EntityGeometry(geom);
        if (geom == null)
          continue;
        geom.GSMarker = drawn.GSMarker;
        geom.Color = drawn.Color;
        geom.Weight = drawn.LineWidth;
        geom.LineType = drawn.LineType;
        container.Add(geom);
      }
      return container;
    }

    public void DrawArc(CircArc3d arc)
    {
      Add(arc, -1, 0);
    }

    /// <summary>Draws an image; the colour of mask marks its transparent points.</summary>
    public bool Draw3dImage(Pelvira.Graphics.McCxImage image, Color mask, Color transparent)
    {
      if (image == null)
        return false;
      Add(image, -1, 0);
      return true;
    }
  }
}
