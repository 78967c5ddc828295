using Pelvira.CustomObjectBase;
using Pelvira.Geometry;

namespace Pelvira.DatabaseServices
{
  // The places on an entity, as 002's network objects ask them.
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
  }
}
