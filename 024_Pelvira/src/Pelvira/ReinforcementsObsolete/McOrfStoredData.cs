/*
 * Every value is read from the native entity through NativeGet, which takes a key and the value to
 * use when the entity holds none. Per-end, per-range and per-knot getters build their key by
 * appending the index to a fixed name. A rod's knots are the exception: they are stored under one
 * key, "Knots", as a list of number arrays. Within each array, position 0 is the invert flag, 1
 * the radius and 2 the bend.
 */
using System.Collections.Generic;
using Pelvira.Geometry;

namespace Pelvira.ReinforcementsObsolete
{
  // What 008 reads of the obsolete reinforcement objects to convert them to its own: the data that
  // each keeps in its native entity (only drawings of the host's older versions hold them; none is
  // made in the console host, where each value is its default).
  public partial class McOrfBaseRod
  {
    /// <summary>
    /// byItems is the mode used when the entity stores none, and the reinforced area below uses the
    /// same default.
    /// </summary>
    public CalculationModes CalculationMode { get { return NativeGet("CalculationMode", CalculationModes.byItems); } }
    public string StandardName { get { return NativeGet("StandardName", ""); } }
    public string ClassName { get { return NativeGet("ClassName", ""); } }
    public double Diameter { get { return NativeGet("Diameter", 0.0); } }
    public double Length { get { return NativeGet("Length", 0.0); } }
    public int RodType { get { return NativeGet("RodType", 0); } }
    public RodMarkTypes MarkType { get { return NativeGet("MarkType", RodMarkTypes.None); } }
  }

  public partial class McOrfDot
  {
    public Point3d Position { get { return NativeGet("Position", Point3d.Origin); } }
  }

  public partial class McOrfRod
  {
    public Polyline3d BasePolyline { get { return NativeGet<Polyline3d>("BasePolyline", null); } }
    public double Offset { get { return NativeGet("Offset", 0.0); } }
    public double BendFactor { get { return NativeGet("BendFactor", 0.0); } }
    public RodViews ViewType { get { return NativeGet("ViewType", RodViews.Simple); } }
    /// <summary>
    /// Counts the arrays in the stored knot list, so it is 0 when no list is stored.
    /// </summary>
    public int KnotsCount { get { return Knots.Count; } }

    /// <summary>The anchor at the start (0) or the end (1), with its radius, length and extension.</summary>
    public RodAnkers GetAnker(int end) { return NativeGet("Anker" + end, RodAnkers.None); }
    /// <summary>
    /// The key is the name followed by the end number, for example end 1 gives "AnkerRadius1". Any
    /// int is accepted, so end 2 simply reads its own key, "AnkerRadius2".
    /// </summary>
    public double GetAnkerRadius(int end) { return NativeGet("AnkerRadius" + end, 0.0); }
    public double GetAnkerOverhang(int end) { return NativeGet("AnkerOverhang" + end, 0.0); }
    public double GetExtension(int end) { return NativeGet("Extension" + end, 0.0); }

    /// <summary>The bends of the rod at its knots: inverted, their radius and the radius they snap to.</summary>
    public bool GetInvert(int knot) { return Knot(knot, 0) != 0; }
    /// <summary>
    /// Position 1 of the knot's array. GetInvert reads position 0 as a flag (any non-zero value
    /// means inverted), and GetBend reads position 2.
    /// </summary>
    public double GetRadius(int knot) { return Knot(knot, 1); }
    public double GetBend(int knot) { return Knot(knot, 2); }

    /// <summary>
    /// Read anew on every access. With no stored list, the default is a fresh empty list, so every
    /// knot lookup falls back to 0.0.
    /// </summary>
    private List<double[]> Knots { get { return NativeGet("Knots", new List<double[]>()); } }

    private double Knot(int knot, int value)
    {
      List<double[]> knots = Knots;
      // A knot index outside the list gives 0.0. For example, with two knots, Knot(2, 1) returns
      // 0.0, so GetInvert(2) is false.
      return knot >= 0 && knot < knots.Count ? knots[knot][value] : 0.0;
    }
  }

  public partial class McOrfDistribution
  {
    public double DistributionLength { get { return NativeGet("DistributionLength", 0.0); } }
    /// <summary>
    /// Defaults to true, meaning forward along the trajectory when nothing is stored.
    /// </summary>
    public bool IsForwardTrajectoryDirection { get { return NativeGet("IsForwardTrajectoryDirection", true); } }
    public bool IsObjectsPerpToTraj { get { return NativeGet("IsObjectsPerpToTraj", false); } }
    public bool IsSketchBordersEnabled { get { return NativeGet("IsSketchBordersEnabled", false); } }
    public bool IsDimsEnabled { get { return NativeGet("IsDimsEnabled", false); } }
    public double LeftIndent { get { return NativeGet("LeftIndent", 0.0); } }
    public double RightIndent { get { return NativeGet("RightIndent", 0.0); } }
    /// <summary>
    /// Defaults to one range, so range index 0 is the one used for GetCount, GetInterval and
    /// GetIndent.
    /// </summary>
    public int RangeCount { get { return NativeGet("RangeCount", 1); } }
    public double ReducedInterval { get { return NativeGet("ReducedInterval", 0.0); } }
    public DistributionViews ViewMode { get { return NativeGet("ViewMode", DistributionViews.Full); } }
    public DistributionMarkTypes MarkType { get { return NativeGet("MarkType", DistributionMarkTypes.None); } }
    public DistributionNoteTypes NoteType { get { return NativeGet("NoteType", DistributionNoteTypes.Simple); } }

    /// <summary>The number of elements, their step and the indent of a range.</summary>
    public int GetCount(int range) { return NativeGet("Count" + range, 0); }
    /// <summary>
    /// Uses the same range index as GetCount and GetIndent, for example range 0 reads "Interval0".
    /// </summary>
    public double GetInterval(int range) { return NativeGet("Interval" + range, 0.0); }
    public double GetIndent(int range) { return NativeGet("Indent" + range, 0.0); }
  }

  public partial class McOrfReinforcedArea
  {
    /// <summary>
    /// Each read with nothing stored returns a new empty list, so callers can enumerate it without
    /// a null check.
    /// </summary>
    public List<Polyline3d> AreaContours { get { return NativeGet("AreaContours", new List<Polyline3d>()); } }
    public Point3d StartPoint { get { return NativeGet("StartPoint", Point3d.Origin); } }
    public CalculationModes CalculationMode { get { return NativeGet("CalculationMode", CalculationModes.byItems); } }
    public bool IsContourShown { get { return NativeGet("IsContourShown", true); } }
    public bool IsFormworkShown { get { return NativeGet("IsFormworkShown", true); } }
    public double Extension { get { return NativeGet("Extension", 0.0); } }
    public RodViews RodsView { get { return NativeGet("RodsView", RodViews.Simple); } }
    public ViewAreaModes ViewMode { get { return NativeGet("ViewMode", ViewAreaModes.Full); } }
    /// <summary>
    /// Defaults to the X axis.
    /// </summary>
    public Vector3d Direction { get { return NativeGet("Direction", Vector3d.XAxis); } }
    public bool IsLengthwiseDistributionOnTop { get { return NativeGet("IsLengthwiseDistributionOnTop", true); } }
    /// <summary>
    /// Null when the entity stores none, unlike the list properties, so callers must check for it;
    /// the same holds for CrossDistribution and BasePolyline.
    /// </summary>
    public DistributionData LengthwiseDistribution { get { return NativeGet<DistributionData>("LengthwiseDistribution", null); } }
    public DistributionData CrossDistribution { get { return NativeGet<DistributionData>("CrossDistribution", null); } }
  }
}
