using Pelvira.CustomObjectBase;
using Pelvira.Geometry;

// Members of the core that 008 calls and no file held: the coordinate system of an entity, the
// user coordinate system of a document, a body emptied, the modeller's tolerance.
namespace Pelvira.DatabaseServices
{
  public partial class McDbEntity
  {
    /// <summary>The transform from the entity's own coordinate system to the world's (the identity for an entity that has none).</summary>
    public Matrix3d GetEcsTransform()
    {
      Matrix3d tfm;
      McEntity entity = Entity;
      return entity != null && entity.GetECS(out tfm) ? tfm : Matrix3d.Identity;
    }
  }

  public partial class McDocument
  {
    /// <summary>The user coordinate system of the document: the world's in the console host, which has no command to set another.</summary>
    public Matrix3d UCS
    {
      get { return Matrix3d.Identity; }
    }
  }
}

namespace Pelvira.Mc3D
{
  public partial class SolidBody
  {
    /// <summary>Empties the body: it loses all its features.</summary>
    public void Clear()
    {
      Native.Features.Clear();
    }
  }

  public partial class Service
  {
    /// <summary>The tolerance of the 3D modeller's comparisons.</summary>
    public static Tolerance Tol3d
    {
      get { return Tolerance.Global; }
    }
  }
}
