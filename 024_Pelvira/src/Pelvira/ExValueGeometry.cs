using Pelvira.Geometry;
using Pelvira.Services;

namespace Pelvira
{
  // The geometric values of a parameter that 008's joint scripts pass and return: points, vectors
  // and planes (a plane is its origin and normal).
  public partial class ExValue
  {
    /// <summary>A parameter holding a plane: its origin and normal.</summary>
    public unsafe ExValue(string name, Point3d origin, Vector3d normal)
      : this(name, null)
    {
      exValue_setPlane(pExValue, origin, normal);
    }

    public Point3d AsPoint
    {
      get { return ParserVl.Pnt; }
    }

    public Vector3d AsVector
    {
      get { return ParserVl.Vct; }
    }

    /// <summary>The plane held, or null when the value is no plane.</summary>
    public Plane3d AsPlane
    {
      get { return ValueType == ValTps.PLANE ? new Plane3d(ParserVl.Pnt, ParserVl.Vct) : null; }
    }
  }
}
