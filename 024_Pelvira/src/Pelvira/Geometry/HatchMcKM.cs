using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;

namespace Pelvira.Geometry
{
    /// <summary>The kind of a hatch's fill: a pattern or a gradient.</summary>
    public enum ObjectType
    {
        Hatch = 0,
        Gradient = 1,
    }

    // What 008 asks of a hatch beside its pattern: made from contours and all its data at once, a
    // gradient fill (its name and two colours), and the text form of a geometry's hatch that its
    // objects show as a property.
    public partial class Hatch
    {
        public unsafe ObjectType ObjType
        {
            get { return (ObjectType)(*(mcsHatch*)pUmObj).geom.objType; }
            set { (*(mcsHatch*)pUmObj).geom.objType = (int)value; }
        }

        /// <summary>The name of the gradient of a gradient fill.</summary>
        public unsafe string GradientName
        {
            get { return ToManagedString((*(mcsHatch*)pUmObj).geom.gradName.GetBuffer()); }
            set
            {
                char* buffer = (*(mcsHatch*)pUmObj).geom.gradName.GetBuffer();
                string name = value ?? string.Empty;
                int n = Math.Min(name.Length, 63);
                for (int i = 0; i < n; i++)
                    buffer[i] = name[i];
                buffer[n] = '\0';
            }
        }

        public unsafe Color GradientColor1
        {
            get { return FromNativeColor((uint)(*(mcsHatch*)pUmObj).geom.gradColor1); }
            set { (*(mcsHatch*)pUmObj).geom.gradColor1 = (int)ToNativeColor(value); }
        }

        public unsafe Color GradientColor2
        {
            get { return FromNativeColor((uint)(*(mcsHatch*)pUmObj).geom.gradColor2); }
            set { (*(mcsHatch*)pUmObj).geom.gradColor2 = (int)ToNativeColor(value); }
        }
    }

    public partial class EntityGeometry
    {
        /// <summary>The hatch held and the geometry's colour, line type and weight as text ("Name=value;..."); empty when no hatch is held.</summary>
        public string ToHatchParamString()
        {
            Hatch h = HatchGeom;
            if ((object)h == null)
                return string.Empty;
            CultureInfo c = CultureInfo.InvariantCulture;
            StringBuilder sb = new StringBuilder();
            Action<string, object> put = (name, value) => sb.Append(name).Append('=').Append(Convert.ToString(value, c)).Append(';');
            put("Type", (int)h.ObjType);
            put("Style", (int)h.Style);
            put("PatternType", (int)h.PattType);
            put("Pattern", h.PatternName);
            put("Angle", h.Angle);
            put("Spacing", h.Spacing);
            put("Scale", h.PatternScale);
            put("Double", h.PatternDouble ? 1 : 0);
            put("BgColor", h.BackgroundColor.ToArgb());
            put("Gradient", h.GradientName);
            put("GradientColor1", h.GradientColor1.ToArgb());
            put("GradientColor2", h.GradientColor2.ToArgb());
            put("Color", Color.ToArgb());
            put("LineType", LineType);
            put("Weight", Weight);
            return sb.ToString();
        }

        /// <summary>A geometry holding the hatch that ToHatchParamString's text tells (values missing from it keep a new hatch's).</summary>
        public static EntityGeometry FromHatchParamString(string text)
        {
            EntityGeometry geometry = new EntityGeometry(new Hatch());
            Hatch h = geometry.HatchGeom;
            CultureInfo c = CultureInfo.InvariantCulture;
            foreach (string item in (text ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = item.IndexOf('=');
                if (eq < 0)
                    continue;
                string name = item.Substring(0, eq), value = item.Substring(eq + 1);
                switch (name)
                {
                    case "Type": h.ObjType = (ObjectType)int.Parse(value, c); break;
                    case "Style": h.Style = (HatchStyle)int.Parse(value, c); break;
                    case "PatternType": h.PattType = (PatternType)int.Parse(value, c); break;
                    case "Pattern": h.PatternName = value; break;
                    case "Angle": h.Angle = double.Parse(value, c); break;
                    case "Spacing": h.Spacing = double.Parse(value, c); break;
                    case "Scale": h.PatternScale = double.Parse(value, c); break;
                    case "Double": h.PatternDouble = value == "1"; break;
                    case "BgColor": h.BackgroundColor = System.Drawing.Color.FromArgb(int.Parse(value, c)); break;
                    case "Gradient": h.GradientName = value; break;
                    case "GradientColor1": h.GradientColor1 = System.Drawing.Color.FromArgb(int.Parse(value, c)); break;
                    case "GradientColor2": h.GradientColor2 = System.Drawing.Color.FromArgb(int.Parse(value, c)); break;
                    case "Color": geometry.Color = System.Drawing.Color.FromArgb(int.Parse(value, c)); break;
                    case "LineType": geometry.LineType = int.Parse(value, c); break;
                    case "Weight": geometry.Weight = int.Parse(value, c); break;
                }
            }
            return geometry;
        }
    }
}
