using System;
using System.Windows.Data;
using System.Windows.Media;
using Pelvira.AplicationServices;

namespace McKM.UI.Converters
{
  [ValueConversion(typeof(string), typeof(ImageSource))]
  public class TurnAngleToImageSourceConverter : IValueConverter
  {
    /// <summary>
    /// Ignores the bound value and picks an image from the converter parameter. The strings "0",
    /// "90", "180" and "270" map to TurnAngleImages entries 0 to 3, and any other or empty
    /// parameter gives null.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      try
      {
        string turnType = null;
        if (parameter != null)
        {
          turnType = parameter.ToString();
        }
        if (!string.IsNullOrEmpty(turnType))
        {
          if (string.Compare(turnType, "0") == 0)
          {
            return ImageStore.TurnAngleImages[0];
          }
          else if (string.Compare(turnType, "90") == 0)
          {
            return ImageStore.TurnAngleImages[1];
          }
          else if (string.Compare(turnType, "180") == 0)
          {
            return ImageStore.TurnAngleImages[2];
          }
          else if (string.Compare(turnType, "270") == 0)
          {
            return ImageStore.TurnAngleImages[3];
          }
        }
      }
      catch (Exception e)
      {
        // Any exception, for example from reading an image index, is logged and the converter
        // returns null.
        McContext.DebugOutputMessage(e);
      }
      return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Conversion is one-way only.
      throw new InvalidOperationException();
    }
  }
}
