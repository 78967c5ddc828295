using Pelvira.Geometry;

namespace Pelvira.CustomObjectBase
{
  public partial class GeometryBuilder
  {
    /// <summary>Draws an arrow with the default marker (-1), as DrawLine without one does.</summary>
    public void DrawArrow(Point3d point, Vector3d direction, Arrows type, double size)
    {
      DrawArrow(point, direction, type, size, -1);
    }
  }
}
