using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Engine;
using Pelvira.Geometry;

namespace Pelvira.DatabaseServices
{
  // What markers ask of the entities they mark and of themselves: the object a marker refers to,
  // and the point and place of an entity's geometry nearest to a point; the opening of an entity
  // for changes.
  public partial class McEntity
  {
    /// <summary>Opens the entity for changes: it is modified until it is updated; false if it has no native entity or was erased.</summary>
    public virtual bool TryModify()
    {
      McDbEntity entity = DbEntity;
      DrawingObject native = entity == null ? null : entity.Native;
      if (native == null || native.Erased)
        return false;
      entity.SetModified(true);
      return true;
    }

    /// <summary>Makes the entity refer to an object (the one it marks); false when it refers to it already.</summary>
    public bool CheckObjectReference(McObjectId objectId)
    {
      if (NativeGet("ObjectReference", McObjectId.Null) == objectId)
        return false;
      NativeSet("ObjectReference", objectId);
      return true;
    }
  }

  public partial class McDbEntity
  {
    /// <summary>The geometry that the engine holds for the entity: a standard object's own, a custom object's primitive; null for none.</summary>
    internal EntityGeometry HeldGeometry
    {
      get
      {
        DbGeometry standard = Entity as DbGeometry;
        if (standard != null)
          return standard.Geometry;
        McCustomBase custom = Entity as McCustomBase;
        return custom == null ? null : custom.GetAsPrimitive();
      }
    }

    /// <summary>The point of the entity's geometry nearest to a point; the point itself when the entity has no geometry.</summary>
    public Point3d GetNearestPoint(Point3d pnt)
    {
      EntityGeometry geometry = HeldGeometry;
      if ((object)geometry == null)
        return pnt;
      Point3d nearest = geometry.GetClosestPointTo(pnt, Tolerance.Global);
      return nearest.IsUnknown ? pnt : nearest;
    }

    /// <summary>The place on the entity's geometry nearest to a point; null when the entity has none there.</summary>
    public McGeomParam GetNearestParamAtPoint(Point3d pnt)
    {
      Point3d nearest = GetNearestPoint(pnt);
      McGeomParam param = GetParamAtPoint(nearest);
      double along;
      EntityGeometry geometry = HeldGeometry;
      if (param == null && (object)geometry != null && geometry.GetParamAtPoint(nearest, out along))
        param = new McGeomParam { ID = ID, Param = along };
      return param;
    }
  }
}
