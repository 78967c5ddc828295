using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Pelvira.Engine;
using Pelvira.Geometry;

// What 008's other files call of the core and no file held: the kind of change an object is
// opened for, a mark of classes read from objects' data, a 3D parametric part, a browse dialog of
// elements set up by its options, the options of a jig's GetEntity.
namespace Pelvira.Constants
{
  /// <summary>The kinds of change an object is opened for (McCustomBase.TryModify's mask of McDbObject.ObjChangesType).</summary>
  public static class ObjectModificationRights
  {
    /// <summary>Every change of the object's own data (the host's system flags aside, which the engine stand-in does not keep).</summary>
    public const uint NonSystemChanges = uint.MaxValue;
  }
}

namespace Pelvira.Runtime
{
  /// <summary>Marks a class whose objects the host may create when it reads objects' data (McSerializationInfo) by the class's name.</summary>
  [AttributeUsage(AttributeTargets.Class, Inherited = false)]
  public sealed class McDeserializationClassAttribute : Attribute
  {
  }
}

namespace Pelvira.Objects
{
  public partial class McParametricObject
  {
    /// <summary>A new parametric object, made in 3D (with a solid body) or flat.</summary>
    public McParametricObject(bool b3d) : this()
    {
      NativeSet("Is3d", b3d);
    }

    /// <summary>Sets several public parameters at once; with process, the object is rebuilt after the last.</summary>
    public bool Change(IEnumerable<ExValue> values, bool process)
    {
      foreach (ExValue value in values)
        Change(value, false);
      if (process)
        InvalidateView();
      return true;
    }
  }
}

namespace Pelvira.DataServices
{
  public partial class Connection
  {
    /// <summary>The browse dialog of elements, set up by its options (its filter).</summary>
    public ICollection<Element> ShowElementBrowseDialog(DialogOptions options, IWin32Window sender)
    {
      return ShowElementBrowseDialog(options.ElementsFlter, sender);
    }
  }
}

namespace Pelvira.DatabaseServices
{
  /// <summary>How a jig asks for an entity (InputJig.GetEntity): what may be picked and how it is shown.</summary>
  [Flags]
  public enum InputJigOption : uint
  {
    None = 0,
    /// <summary>A whole object.</summary>
    Object = 0x1,
    /// <summary>Parts hidden by others too.</summary>
    Hidden = 0x2,
    /// <summary>The entity under the pointer highlighted.</summary>
    Highlight = 0x4,
    /// <summary>Any point, on an entity or not.</summary>
    Anything = 0x8,
    /// <summary>Faces, edges and vertices of 3D objects.</summary>
    Allow3D = 0x10,
    /// <summary>The jig's own graphics drawn in the world (not the view).</summary>
    WorldDraw = 0x20,
    /// <summary>The point taken in the plane of the 3D system.</summary>
    From3dSysPlane = 0x40,
    /// <summary>Measured from the jig's base entity.</summary>
    UseBaseEnt = 0x80,
    /// <summary>No snap marker at the pointer.</summary>
    NoSnPointer = 0x100,
    /// <summary>A list of entities accepted as the answer.</summary>
    AcceptList = 0x200,
  }
}

namespace Pelvira.DatabaseServices
{
  public static partial class McObjectManager
  {
    /// <summary>The host's transactions of changes: what is changed between Start and End is one step.</summary>
    public static readonly McTransactions Transactions = new McTransactions();

    /// <summary>The open transactions of changes (nested ones count).</summary>
    public sealed class McTransactions
    {
      /// <summary>How many transactions are open.</summary>
      public int Depth { get; private set; }

      public void Start()
      {
        Depth++;
      }

      /// <summary>Ends the innermost open transaction; false when none is open.</summary>
      public bool End()
      {
        if (Depth == 0)
          return false;
        Depth--;
        return true;
      }
    }
  }

  public partial class InputJig
  {
    /// <summary>Asks for a whole number (Enter gives the default); false when cancelled or a keyword is answered.</summary>
    public bool GetIntNumber(string prompt, out int value, int defaultValue)
    {
      value = defaultValue;
      while (true)
      {
        string answer = Ask(prompt, defaultValue.ToString());
        InputResult result = NonValue(answer);
        if (result != null)
          return result.Result == InputResult.ResultCode.Enter;
        if (int.TryParse(answer, out value))
          return true;
        NativeHost.WriteMessage("A whole number is asked.");
      }
    }
  }
}

namespace Pelvira.CustomObjectBase
{
  public partial class GeometryBuilder
  {
    /// <summary>Draws the polyline through points.</summary>
    public void DrawPolyline(Point3d[] points)
    {
      DrawPolyline(new Polyline3d(points));
    }
  }
}

namespace Pelvira.DataServices
{
  public partial class Folder
  {
    /// <summary>The subfolder of a name, or null.</summary>
    public Folder GetSubFolder(string name)
    {
      DataFolder folder = Native.Folders.Find(f => f.Name == name);
      return folder == null ? null : new Folder(folder);
    }

    public Folder CreateSubFolder(string name)
    {
      return CreateFolder(name);
    }

    /// <summary>Writes the folder to the data service (the engine keeps a folder as it is made).</summary>
    public void Update()
    {
    }
  }
}

namespace Pelvira.Projects
{
  public partial class McInsertionNode
  {
    /// <summary>Adds an entity to the objects of the insertion (a bar and its distributions share one), with its index among the objects of the insertion's node (McObjNode.InsIndex); it leaves the object node it had in the insertion.</summary>
    public bool SetObject(Pelvira.DatabaseServices.McDbEntity entity, int insIndex)
    {
      if (entity == null || entity.ID.IsNull)
        return false;
      ProjectNode had = Node.FindObjectNode(entity.ID.m_id);
      if (had != null)
        had.Erase();
      ProjectNode added = Node.Add(ProjectNodeKind.Object, string.Empty);
      added.ObjectId = entity.ID.m_id;
      added.InsIndex = insIndex;
      return true;
    }
  }
}

namespace Pelvira.DatabaseServices
{
  /// <summary>A command offered on objects (a context menu's line).</summary>
  public static class ObjectVerb
  {
    /// <summary>Which objects the command works on.</summary>
    public enum Type
    {
      /// <summary>The one object it is offered on.</summary>
      OneObject,
      /// <summary>All the objects selected.</summary>
      AllObjects,
    }
  }
}

namespace Pelvira.Projects
{
  public partial class McProjectManager
  {
    /// <summary>
    /// Keeps the next update of an object from copying its properties to its project node (while
    /// the node's are copied to it): the engine copies no object's properties to its node on
    /// update, so there is nothing to keep back.
    /// </summary>
    public static void LockObjToNodePropsTransfer(McObjectId objectId)
    {
    }
  }
}

namespace Pelvira.Objects
{
  public partial class McParametricObject
  {
    /// <summary>The name of a parameter as it is shown: the library elements of the engine stand-in have no translations, so the name itself.</summary>
    public string GetParamLocalName(string name)
    {
      return name;
    }

    /// <summary>The direction in the part's plane across its Direction (its local Y axis).</summary>
    public Vector3d PlaneVector
    {
      get { return NativeGet("PlaneVector", Vector3d.YAxis); }
      set { NativeSet("PlaneVector", value); }
    }
  }
}

namespace Pelvira.Services
{
  public partial class McCutter
  {
    /// <summary>
    /// Cuts closed contours by closed cutters: the parts of the contours inside any cutter and
    /// those outside every cutter, as closed contours (with McHoledAreaCutter at this cutter's
    /// tolerance).
    /// </summary>
    public hresult Cut(ICollection<Polyline3d> contours, ICollection<Polyline3d> cutters, ref ICollection<Polyline3d> inside, ref ICollection<Polyline3d> outside)
    {
      if (contours == null || cutters == null)
        return hresult.e_InvalidArg;
      McHoledAreaCutter areaCutter = new McHoledAreaCutter();
      areaCutter.SetTolerance(m_tol);
      List<LocationLoops> areas = contours.Select(c => new LocationLoops(c)).ToList();
      List<LocationLoops> inner = new List<LocationLoops>(), outer = areas;
      foreach (Polyline3d cutter in cutters)
      {
        inner.AddRange(areaCutter.Intersect(areas, cutter));
        outer = areaCutter.Cut(outer, cutter);
      }
      inside = inner.SelectMany(a => a.GetAllContours()).ToList();
      outside = outer.SelectMany(a => a.GetAllContours()).ToList();
      return hresult.s_Ok;
    }
  }
}

namespace Pelvira.CustomObjectBase
{
  public partial class GeometryBuilder
  {
    /// <summary>Draws a segment, its piece marked with gsMarker.</summary>
    public void DrawLine(LineSeg3d segment, int gsMarker)
    {
      DrawLine(segment.StartPoint, segment.EndPoint, 0, gsMarker);
    }
  }
}

namespace Pelvira.Objects
{
  public partial class McParametricObject
  {
    /// <summary>Whether the part is made in 3D (with a solid body).</summary>
    public bool Is3dPart
    {
      get { return NativeGet("Is3d", false); }
    }
  }
}

namespace Pelvira.DatabaseServices
{
  public partial class InputResult
  {
    /// <summary>A result of no answer yet (none of the result codes).</summary>
    public InputResult() : base(0.0, null)
    {
    }

    /// <summary>Whether the input was cancelled (no result, or Cancel): !jig.GetTextInput(...) is true when nothing was answered.</summary>
    public static bool operator !(InputResult result)
    {
      return result == null || result.Result == ResultCode.Cancel;
    }
  }
}

namespace Pelvira.Projects
{
  public partial class McInsertionNode
  {
    /// <summary>Moves the insertion, with its objects, under another node of its project; false for a node of another project.</summary>
    public bool MoveToNewParent(McPrjNode newParent)
    {
      ProjectNode node = Node, target = newParent == null ? null : newParent.Node;
      if (target == null || target.Project != node.Project)
        return false;
      if (node.Parent != null)
        node.Parent.Children.Remove(node);
      target.Children.Add(node);
      node.Parent = target;
      return true;
    }
  }

  public partial class McProject
  {
    /// <summary>The path of the document the project belongs to (empty for a document never saved).</summary>
    public string Path
    {
      get { return Node.Document == null ? string.Empty : Node.Document.Path ?? string.Empty; }
    }
  }
}

namespace Pelvira.DatabaseServices
{
  public partial class McEntity
  {
    /// <summary>The class id of entities: an object filter or a kind test of it takes every entity.</summary>
    public static readonly Guid TypeID = typeof(McEntity).GUID;
  }
}

namespace Pelvira.CustomObjectBase
{
  public partial class McOverlappedBase
  {
    /// <summary>The class id of overlapped objects: an object filter of it takes every object of a class derived from it.</summary>
    public static readonly new Guid TypeID = typeof(McOverlappedBase).GUID;
  }

  public partial class GeometryBuilder
  {
    /// <summary>A builder of the drawing of an entity (it draws into the builder, as OnDraw does).</summary>
    public GeometryBuilder(Pelvira.DatabaseServices.McEntity entity) : this()
    {
    }
  }
}

namespace Pelvira.Mc3D
{
  public partial class ExtrudeFeature
  {
    /// <summary>The class id of extrusions (an object filter or a kind test of it takes them).</summary>
    public static readonly new Guid TypeID = typeof(ExtrudeFeature).GUID;
  }

  public partial class ThreadFeature
  {
    /// <summary>The class id of threads (an object filter or a kind test of it takes them).</summary>
    public static readonly new Guid TypeID = typeof(ThreadFeature).GUID;
  }
}

namespace Pelvira
{
  public static partial class Util
  {
    /// <summary>Whether a number is less than nought by more than the tolerance.</summary>
    public static bool FLT(double a)
    {
      return FLT(a, 0.0);
    }
  }
}

namespace Pelvira.Geometry.UI
{
  public partial class HatchPropertiesEditor
  {
    /// <summary>The hatch dialog over the host's main window.</summary>
    public static bool ShowDialog(EntityGeometry inEntHatch)
    {
      return ShowDialog(inEntHatch, null);
    }
  }
}

namespace Pelvira.Symbols
{
  using Pelvira.DatabaseServices;

  public partial class McEntitySpdsGrid
  {
    public partial class McAxisMethods
    {
      /// <summary>How the markers of the family's axes are named: counting up or down, or as set by hand.</summary>
      public Chunk_naming_mode NamingMode
      {
        get { return ownGrid.GridNamingMode(typeGrid); }
        set { ownGrid.SetGridNamingMode(typeGrid, value); }
      }

      /// <summary>The number of axes in the family.</summary>
      public uint Count
      {
        get { return (uint)ownGrid.GridAxes(typeGrid).Count; }
      }

      /// <summary>The axis at an index of the family (null when its entity is gone).</summary>
      public McBasicAxis GetAxis(uint index)
      {
        McAxisEntity entity = ownGrid.GridAxes(typeGrid)[(int)index].GetObjectOfType<McAxisEntity>();
        return entity != null ? entity.Axis : null;
      }

      /// <summary>Takes the axis at an index out of the grid and erases it.</summary>
      public bool Remove(uint index)
      {
        System.Collections.Generic.List<McObjectId> axes = ownGrid.GridAxes(typeGrid);
        if (index >= axes.Count)
          return false;
        McObjectId id = axes[(int)index];
        axes.RemoveAt((int)index);
        McDbEntity axis = id.GetObject() as McDbEntity;
        if (axis != null)
          axis.Erase();
        return true;
      }

      /// <summary>Takes all the family's axes out of the grid and erases them.</summary>
      public void RemoveAll()
      {
        while (Count > 0)
          Remove(Count - 1);
      }
    }
  }

  public partial class McSpdsGridRect
  {
    /// <summary>The grid's own coordinate system: its base point and the directions of its X and Y axes.</summary>
    public Matrix3d OCS
    {
      get
      {
        Matrix3d ecs;
        GetECS(out ecs);
        return ecs;
      }
    }

    /// <summary>The grid's base point (the origin of its coordinate system).</summary>
    public Point3d BasePoint
    {
      get { return Point3d.Origin.TransformBy(OCS); }
    }
  }
}

namespace Pelvira.DatabaseServices
{
  /// <summary>
  /// The dimensions a jig shows while it runs (the host draws them at the cursor and takes typed
  /// values into the active one): each by its id, linear or along an arc, with its style flags.
  /// The console host draws none, so nothing is kept.
  /// </summary>
  public partial class McDynamicDimensionContainer
  {
    /// <summary>Makes the dimension of an id a linear one between two points, of a kind, with its name and offset.</summary>
    public void SetLinear(uint id, Point3d first, Point3d second, string name, double offset, DynamicLinearDimensionType type, Vector3d normal)
    {
    }

    /// <summary>Makes the dimension of an id one along the arc about a centre from one point to another.</summary>
    public void SetArc(uint id, Point3d first, Point3d second, Point3d center, string name, double offset)
    {
    }

    /// <summary>Adds style flags to the dimension of an id.</summary>
    public void AddStyle(uint id, DynamicDimensionMode style)
    {
    }

    /// <summary>Takes style flags off the dimension of an id.</summary>
    public void RemoveStyle(uint id, DynamicDimensionMode style)
    {
    }
  }
}

namespace Pelvira.DatabaseServices
{
  public partial class McDbEntity
  {
    /// <summary>Moves the entity by a vector.</summary>
    public bool Transform(Vector3d offset)
    {
      return Transform(Matrix3d.Displacement(offset));
    }
  }
}

namespace Pelvira.ReinforcementsObsolete
{
  public partial class McOrfDistribution
  {
    /// <summary>The trajectory the distribution's elements are laid along (kept by the native distribution as its polyline).</summary>
    public McOrfTrajectory Trajectory
    {
      get { return new McOrfTrajectory(NativeGet<Polyline3d>("Trajectory", null) ?? new Polyline3d()); }
    }
  }

  public partial class McOrfTrajectory
  {
    private readonly Polyline3d m_curve;

    /// <summary>A trajectory of the native distribution (the kinds of trajectory read it from their own native objects: empty here).</summary>
    internal McOrfTrajectory() : this(new Polyline3d())
    {
    }

    internal McOrfTrajectory(Polyline3d curve)
    {
      m_curve = curve;
    }

    /// <summary>The trajectory's polyline (a copy).</summary>
    public Polyline3d Trajectory
    {
      get { return (Polyline3d)m_curve.Clone(); }
    }

    /// <summary>The length of the trajectory.</summary>
    public double Length
    {
      get { return m_curve.Length; }
    }

    /// <summary>The part of the trajectory between two distances along it from its start (null when they are off it).</summary>
    public Polyline3d GetPartOfTrajectory(double fromDistance, double toDistance)
    {
      double from, to;
      if (!m_curve.GetParamAtDist(fromDistance, out from) || !m_curve.GetParamAtDist(toDistance, out to))
        return null;
      return Curve3d.Wrap(m_curve.Crv.Sub(from, to)) as Polyline3d;
    }
  }
}
