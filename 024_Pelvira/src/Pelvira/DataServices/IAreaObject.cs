using System.Collections.Generic;
using Pelvira.Geometry;

namespace Pelvira.DataServices
{
  /// <summary>An object that covers an area (a slab, a plate, a floor ...): its markers stand inside it.</summary>
  public interface IAreaObject
  {
    /// <summary>The contours of the area.</summary>
    List<Polyline3d> GetArea();
  }
}
