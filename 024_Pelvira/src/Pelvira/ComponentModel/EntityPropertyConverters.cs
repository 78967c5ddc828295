using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Pelvira.Constants;

namespace Pelvira.ComponentModel
{
  /// <summary>The colour of an entity, edited as the framework edits colours; a whole number is the host's colour value (the colour parameters).</summary>
  public class ColorConverter : System.Drawing.ColorConverter
  {
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      return sourceType == typeof(int) || base.CanConvertFrom(context, sourceType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      return value is int ? Module1.ConvertUIntToColor((uint)(int)value) : base.ConvertFrom(context, culture, value);
    }
  }

  /// <summary>A text property whose value is chosen from a list (the host's layers, line types ...).</summary>
  public abstract class NamesConverter : StringConverter
  {
    protected abstract ICollection<string> Names();

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      return true;
    }

    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      return new StandardValuesCollection(new List<string>(Names()));
    }
  }

  /// <summary>The layer of an entity: one of the layers of the active drawing.</summary>
  public class LayerConverter : NamesConverter
  {
    protected override ICollection<string> Names()
    {
      return Renlelia.Gate.IMGate.Gate.GetLayers();
    }
  }

  /// <summary>The line type of an entity: one of the line types of the drawing style.</summary>
  public class LineTypeConverter : NamesConverter
  {
    protected override ICollection<string> Names()
    {
      return Renlelia.Gate.IMGate.Gate.GetLinetypes();
    }
  }

  /// <summary>
  /// The line weight of an entity (hundredths of a millimetre, or one of the special weights of
  /// LineWeights), shown in millimetres or by the name of the special weight.
  /// </summary>
  public class LineWeightConverter : Int32Converter
  {
    private static readonly int[] Weights = { LineWeights.ByLayer, LineWeights.ByBlock, LineWeights.Default, 0, 5, 9, 13, 15, 18, 20, 25, 30, 35, 40, 50, 53, 60, 70, 80, 90, 100, 106, 120, 140, 158, 200, 211 };

    private static readonly Dictionary<int, string> Special = new Dictionary<int, string>
    {
      { LineWeights.ByLayer, "ByLayer" }, { LineWeights.ByBlock, "ByBlock" }, { LineWeights.Default, "Default" },
      { LineWeights.ByLineType, "ByLineType" }, { LineWeights.ByObject, "ByObject" },
    };

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      return true;
    }

    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      return new StandardValuesCollection(Weights);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == typeof(string) && value is int)
      {
        string name;
        return Special.TryGetValue((int)value, out name) ? name : ((int)value / 100.0).ToString("0.00", culture) + " mm";
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      string text = value as string;
      if (text != null)
      {
        foreach (KeyValuePair<int, string> special in Special)
          if (string.Equals(special.Value, text.Trim(), StringComparison.OrdinalIgnoreCase))
            return special.Key;
        double mm;
        if (double.TryParse(text.Replace("mm", "").Trim(), NumberStyles.Float, culture, out mm))
          return (int)Math.Round(mm * 100.0);
      }
      return base.ConvertFrom(context, culture, value);
    }
  }
}
