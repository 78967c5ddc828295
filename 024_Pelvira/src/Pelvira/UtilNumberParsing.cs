using System.Globalization;

namespace Pelvira
{
  // The parsing form that reports whether the text was a number, as the architecture's level
  // formatter calls it; the same three tries as ToDoubleEx(string, double).
  public static partial class Util
  {
    public static bool ToDoubleEx(string str, out double curVal)
    {
      return double.TryParse(str, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out curVal)
        || double.TryParse(str, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out curVal)
        || double.TryParse(str, NumberStyles.Float, CultInfo, out curVal);
    }
  }
}
