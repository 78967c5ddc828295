using System.ComponentModel;

namespace Pelvira.ComponentModel
{
  /// <summary>A yes-or-no property of the property grid: true or false, picked from the two values.</summary>
  public class McBooleanConverter : BooleanConverter
  {
  }
}
