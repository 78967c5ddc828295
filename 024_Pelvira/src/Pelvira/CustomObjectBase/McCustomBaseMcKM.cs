using System.Collections.Generic;
using Pelvira.Geometry;

// Members of custom objects that 008 overrides or reads and no file held: the objects an entity
// depends on, told apart by the kind of dependency, the host's flags of what a custom object
// supports, and the angle of a grip's shape.
namespace Pelvira.DatabaseServices
{
  public partial class McEntity
  {
    /// <summary>
    /// The objects this entity depends on, or null; with RigidGeomDependsOnly only those whose
    /// geometry fixes this entity's. By default the same as GetDependsOn(AutoReplaceSubentIdByParentId).
    /// </summary>
    public virtual List<McObjectId> GetDependsOn(bool AutoReplaceSubentIdByParentId, bool RigidGeomDependsOnly)
    {
      return GetDependsOn(AutoReplaceSubentIdByParentId);
    }
  }
}

namespace Pelvira.CustomObjectBase
{
  public partial class McCustomBase
  {
    /// <summary>Whether the object's stream may keep the ids it names in the host's shorter form (none by default).</summary>
    public virtual bool _SupportIdStreamOptimization
    {
      get { return false; }
    }

    /// <summary>Whether the host may keep the object's 3D model in its cache between redraws (not by default).</summary>
    public virtual bool Support3dModelCaching
    {
      get { return false; }
    }
  }

  public partial class McBaseGrip
  {
    /// <summary>The angle of the grip's shape: of its direction from the X axis, about its normal.</summary>
    public double Rotation
    {
      get { return Vector3d.XAxis.GetAngleTo(Direction, Normal); }
      set { Direction = Vector3d.XAxis.RotateBy(value, Normal); }
    }
  }
}
