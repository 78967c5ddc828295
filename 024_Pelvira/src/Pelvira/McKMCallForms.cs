using System.Collections.Generic;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;

// The forms in which 008 calls members of the core that the core has in other forms: an
// entity's changes of a kind, a line segment drawn, a polyline's derivative at a point, its winding, a node's insertions of a type, a distance from a point, a reactor removed, a body emptied.
namespace Pelvira.DatabaseServices
{
  public partial class McEntity
  {
    /// <summary>Tells the entity of changes of the given kinds (McDbObject.ObjChangesType) and marks it modified.</summary>
    public void TryModify(uint changes)
    {
      DbEntity.AddChangesFlags(changes);
      TryModify();
    }
  }

  public partial class InputJig
  {
    /// <summary>Asks for a distance (from the base point, which the console host does not show).</summary>
    public InputResult GetDistance(string prompt, Point3d basePoint)
    {
      return GetDistance(prompt);
    }
  }

  public partial class McDbObject
  {
    public bool RemoveReactor(McObjectId reactor, bool persistent)
    {
      return RemoveReactor(reactor);
    }
  }
}

namespace Pelvira.Projects
{
  public partial class McPrjNode
  {
    /// <summary>The insertions of the node of a node type (with those of the nodes under it when recursive).</summary>
    public List<McInsertionNode> GetInsertions(bool recursive, string nodeType)
    {
      List<McInsertionNode> insertions = Of<McInsertionNode>(Node.ChildrenOf(Pelvira.Engine.ProjectNodeKind.Insertion, nodeType));
      if (recursive)
        foreach (McPrjNode child in GetChildNodes())
          insertions.AddRange(child.GetInsertions(true, nodeType));
      return insertions;
    }
  }
}

namespace Pelvira.CustomObjectBase
{
  public partial class GeometryBuilder
  {
    public void DrawLine(LineSeg3d line)
    {
      DrawLine(line.StartPoint, line.EndPoint);
    }
  }
}

namespace Pelvira.Geometry
{
  public partial class Curve3d
  {
    public bool GetFirstDeriv(Point3d pnt, ref Vector3d deriv, Tolerance tol)
    {
      return GetFirstDeriv(pnt, ref deriv);
    }
  }

  public partial class Polyline3d
  {
    /// <summary>Whether the closed polyline turns clockwise about the normal (a zero normal is set: see IsClockWise(ref normal)); the tolerance is the kernel's.</summary>
    public bool IsClockWise(ref Vector3d normal, Tolerance tol)
    {
      return IsClockWise(ref normal);
    }
  }
}

namespace Pelvira.Mc3D
{
  public partial class SolidBody
  {
    /// <summary>Empties the body (the history too: the features are all there is).</summary>
    public void Clear(bool withHistory)
    {
      Clear();
    }
  }
}

namespace Pelvira.CustomObjectBase
{
  // The texts, circles and line types that 008's objects draw, and the drawing of an assembly's
  // graphics into the host's storage of other objects' graphics (the console host keeps all drawn).
  public partial class GeometryBuilder
  {
    public void DrawText(TextGeom text)
    {
      DrawText(text, -1);
    }

    public void DrawText(TextGeom text, int gsMarker)
    {
      DrawGeometry(new EntityGeometry(text), gsMarker);
    }

    public void DrawCircle(Point3d center, double radius)
    {
      DrawArc(new CircArc3d(center, Vector3d.ZAxis, radius));
    }

    /// <summary>The line type of the next pieces by its name.</summary>
    public string StrLineType { get; set; }

    /// <summary>Whether the pieces drawn go to the storage of other objects' graphics (one storage here).</summary>
    public bool AddGraphicsToExtStorage { get; set; }
  }
}
