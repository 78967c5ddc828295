using System.Collections.Generic;
using Pelvira.CustomObjectBase;
using Pelvira.Geometry;

namespace Pelvira.DatabaseServices
{
  // The places on an entity and the geometry it breaks into, as 002's network objects ask them.
  public partial class McDbEntity
  {
    /// <summary>
    /// The point of a place on the entity: where a custom object puts it, else the point at the
    /// place's parameter along the entity's geometry; the origin when there is none.
    /// </summary>
    public Point3d GetPointAtParam(McGeomParam param)
    {
      Point3d point = Point3d.Origin;
      EntityGeometry geometry = null;
      McCustomBase custom = Entity as McCustomBase;
      if (param == null || (custom != null && custom.OnGetPointAtParam(ref point, param, ref geometry) >= 0))
        return point;
      geometry = HeldGeometry;
      if ((object)geometry != null)
        geometry.GetPointAtParam(param.Param, ref point);
      return point;
    }

    /// <summary>The geometry the entity breaks into: a custom object's exploded geometry, else the geometry the engine holds for it.</summary>
    public List<EntityGeometry> ExplodeGeometry()
    {
      McCustomBase custom = Entity as McCustomBase;
      if (custom != null)
        return custom.OnGetExplodedGeometry() ?? new List<EntityGeometry>();
      EntityGeometry held = HeldGeometry;
      return new List<EntityGeometry>((object)held == null ? new EntityGeometry[0] : new[] { held });
    }
  }
}
