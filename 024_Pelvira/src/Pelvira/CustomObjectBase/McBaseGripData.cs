using System.Collections.Generic;
using System.Drawing;
using Pelvira.Geometry;

namespace Pelvira.CustomObjectBase
{
  /// <summary>Moves several grips of an object together by an offset.</summary>
  public delegate void MoveGripsDelegate(object obj, List<McBaseGrip> grips, Vector3d offset);

  // The data of a grip: where it is, how it looks and points, and its tooltip.
  public partial class McBaseGrip
  {
    public McBaseGrip(Point3d position) : this()
    {
      Position = position;
    }

    public McBaseGrip(int id, Point3d position) : this(position)
    {
      Id = id;
    }

    unsafe ~McBaseGrip()
    {
      Pelvira.Engine.NativeObjects.Release(m_pGripData);
    }

    public Point3d Position { get; set; }

    public GripType Type { get; set; }

    public GripAppearance Appearance { get; set; }

    public string ToolTip { get; set; }

    private Color m_color = GripColors.Default;

    public Color Color
    {
      get { return m_color; }
      set { m_color = value; }
    }

    private Vector3d m_direction = Vector3d.XAxis;

    /// <summary>The direction the grip's shape points to.</summary>
    public Vector3d Direction
    {
      get { return m_direction; }
      set { m_direction = value; }
    }

    private Vector3d m_normal = Vector3d.ZAxis;

    /// <summary>The normal of the plane the grip is drawn in.</summary>
    public Vector3d Normal
    {
      get { return m_normal; }
      set { m_normal = value; }
    }

    /// <summary>The other point of the grip (the centre it turns about, the base of an offset).</summary>
    public Point3d AltPosition { get; set; }

    /// <summary>Whether a rubber line is drawn from AltPosition to the grip while it is dragged.</summary>
    public bool DrawRubber { get; set; }

    /// <summary>Whether the grip is drawn facing the camera rather than in its plane.</summary>
    public bool AlignCamera { get; set; }

    private bool m_movable = true;

    /// <summary>Whether the grip itself moves with the cursor while it is dragged.</summary>
    public bool IsMovable
    {
      get { return m_movable; }
      set { m_movable = value; }
    }
  }

  // The cycle modes of a contour grip: stretching, and the vertex and segment edits it offers.
  public partial class McContourSmartGrip<T>
  {
    private List<McCycleGripMode> Modes()
    {
      List<McCycleGripMode> modes = new List<McCycleGripMode>();
      modes.Add(new McCycleGripMode((uint)ContourGripModeId.kNormalStretch, McCycleGripMode.GripCursor.None, McCycleGripMode.GripAction.DragOn, "Stretch"));
      modes.Add(new McCycleGripMode((uint)ContourGripModeId.kAddVertex, McCycleGripMode.GripCursor.CrosshairPlus, McCycleGripMode.GripAction.DragOn, "Add vertex"));
      if (!m_bMiddleGrip)
      {
        if (m_bEnableRemoveMode)
          modes.Add(new McCycleGripMode((uint)ContourGripModeId.kRemoveVertex, McCycleGripMode.GripCursor.CrosshairMinus, McCycleGripMode.GripAction.Immediate, "Remove vertex"));
      }
      else if (m_segType == SegPlType.kLine)
        modes.Add(new McCycleGripMode((uint)ContourGripModeId.kLine2Arc, McCycleGripMode.GripCursor.CrosshairCurve, McCycleGripMode.GripAction.DragOn, "Line to arc"));
      else if (m_segType == SegPlType.kArc)
        modes.Add(new McCycleGripMode((uint)ContourGripModeId.kArc2Line, McCycleGripMode.GripCursor.CrosshairLine, McCycleGripMode.GripAction.Immediate, "Arc to line"));
      return modes;
    }

    /// <summary>
    /// Applies the grip's mode to a contour dragged by an offset: stretching moves the grip's
    /// vertex (a middle grip moves both ends of its segment), adding puts a vertex at the dragged
    /// point after the grip's vertex or segment start, removing takes the grip's vertex away, a
    /// line becomes the arc whose middle is the dragged point and an arc a line; false when the
    /// contour is not changed.
    /// </summary>
    public bool SmartMouseMove(T obj, Polyline3d contour, Vector3d offset)
    {
      if ((object)contour == null)
        return false;
      Pelvira.Engine.GePline pline = contour.Pline;
      List<Pelvira.Engine.GeVertex> v = pline.Vertices;
      int at = m_bMiddleGrip ? m_idxSegment : m_idxVertex;
      if (at < 0 || at >= v.Count)
        return false;
      Pelvira.Engine.GeVertex next = v[(at + 1) % v.Count];
      switch (m_ModeId)
      {
        case ContourGripModeId.kNormalStretch:
          v[at].Point = v[at].Point + offset;
          if (m_bMiddleGrip)
            next.Point = next.Point + offset;
          return true;
        case ContourGripModeId.kAddVertex:
          v.Insert(at + 1, new Pelvira.Engine.GeVertex { Point = Position + offset });
          return true;
        case ContourGripModeId.kRemoveVertex:
          if (m_bMiddleGrip || v.Count < 3)
            return false;
          v.RemoveAt(at);
          return true;
        case ContourGripModeId.kLine2Arc:
          Vector3d chord = next.Point - v[at].Point;
          if (!m_bMiddleGrip || chord.IsZeroLength())
            return false;
          double side = chord.CrossProduct(Position + offset - v[at].Point).DotProduct(pline.Normal) / chord.Length;
          v[at].Bulge = -2.0 * side / chord.Length;
          v[at].Curve = null;
          return true;
        case ContourGripModeId.kArc2Line:
          if (!m_bMiddleGrip)
            return false;
          v[at].Bulge = 0.0;
          v[at].Curve = null;
          return true;
      }
      return false;
    }

    private void OnGetCycleModes(T obj, out List<McCycleGripMode> gripModes)
    {
      gripModes = Modes();
    }

    private void OnGetCycleMode(T obj, uint id, out McCycleGripMode gripMode)
    {
      gripMode = Modes().Find(m => m.Id == id);
    }
  }
}
