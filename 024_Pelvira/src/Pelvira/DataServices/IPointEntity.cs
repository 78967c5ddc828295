using Pelvira.Geometry;

namespace Pelvira.DataServices
{
  /// <summary>An object that stands at a point (a port, a piece of equipment ...): marks are placed at it.</summary>
  public interface IPointEntity
  {
    /// <summary>The point of the object.</summary>
    Point3d GetEntityPoint();
  }
}
