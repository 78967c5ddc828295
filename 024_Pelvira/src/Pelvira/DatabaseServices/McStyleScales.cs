using System;
using System.Collections.Generic;
using System.Globalization;
using Pelvira.Engine;

namespace Pelvira.DatabaseServices
{
  // The scales, text styles, line types and layers of the drawing style.
  public partial class McStyle
  {
    private unsafe Style Native
    {
      get { return (Style)EngineObject.FromNative(m_pStyle); }
    }

    /// <summary>The scale of drawing.</summary>
    public double Scale
    {
      get { return Native.Scale; }
      set { Native.Scale = value; }
    }

    /// <summary>The scale of measurements.</summary>
    public double MeasureScale
    {
      get { return Native.MeasureScale; }
      set { Native.MeasureScale = value; }
    }

    /// <summary>The name of a scale: "1:100" for 100, "2:1" for 0.5.</summary>
    public string ScaleToName(double scale)
    {
      return scale >= 1 ? "1:" + scale.ToString(CultureInfo.InvariantCulture) : (1 / scale).ToString(CultureInfo.InvariantCulture) + ":1";
    }

    /// <summary>The scale of a name "a:b" (b/a); 0 for a name that is none.</summary>
    public double NameToScale(string name)
    {
      string[] parts = (name ?? "").Split(':');
      double a, b;
      if (parts.Length != 2 || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out a)
          || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out b) || a == 0)
        return 0;
      return b / a;
    }

    public string MeasureScaleToName(double scale)
    {
      return ScaleToName(scale);
    }

    public double NameToMeasureScale(string name)
    {
      return NameToScale(name);
    }

    /// <summary>The names of the scales offered.</summary>
    public List<string> GetScales()
    {
      return Native.Scales.ConvertAll(ScaleToName);
    }

    public List<string> GetMeasureScales()
    {
      return GetScales();
    }

    public List<string> GetTextStyles()
    {
      return new List<string>(Native.TextStyles);
    }

    /// <summary>The number of a line type; -1 for an unknown name.</summary>
    public int LineTypeNameToIndex(string name)
    {
      return Native.LineTypes.FindIndex(t => string.Equals(t, name, StringComparison.OrdinalIgnoreCase));
    }

    public string LineTypeIndexToName(int index)
    {
      return index >= 0 && index < Native.LineTypes.Count ? Native.LineTypes[index] : null;
    }

    /// <summary>The layer whose objects are not plotted.</summary>
    public string DefUnplottedLayerName { get { return Native.UnplottedLayer; } }

    /// <summary>The layer of a name in the active document, or null.</summary>
    public McLayer GetLayer(string name)
    {
      Layer layer = Database.Active == null ? null : Database.Active.FindLayer(name);
      return layer == null ? null : new McLayer(layer);
    }

    /// <summary>Adds a layer to the active document (the one of that name when it has it).</summary>
    public McLayer CreateLayer(string name)
    {
      return Database.Active == null ? null : new McLayer(Database.Active.AddLayer(name));
    }
  }
}
