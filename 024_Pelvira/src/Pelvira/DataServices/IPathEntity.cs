using Pelvira.Geometry;

namespace Pelvira.DataServices
{
  /// <summary>An object laid along a path (a trace, a wall ...): marks are placed on its segments.</summary>
  public interface IPathEntity
  {
    /// <summary>The path of the object.</summary>
    Polyline3d GetEntityPath();
  }
}
