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
