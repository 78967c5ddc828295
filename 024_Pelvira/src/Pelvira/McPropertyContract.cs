using System.Collections.Generic;
using System.Linq;
using Brilelio.Interfaces;

namespace Pelvira
{
  // A property of a property source is a property of the property grid contract (IMcProperty), as
  // the architecture's node storage hands it out.
  public partial class McProperty : IMcProperty
  {
    ExAttributesProperties IMcProperty.ExtendedAtributes
    {
      get { return ExAttributesProperties.None; }
    }

    Pelvira.Units.MeasureCategory IMcProperty.UnitCategory
    {
      get { return Pelvira.Units.MeasureCategory.Undefined; }
    }

    Pelvira.Units.Name IMcProperty.UnitName
    {
      get { return Pelvira.Units.Name.Undefined; }
    }

    List<string> IMcProperty.GetStandardStringValues()
    {
      return GetStandardStringValues().Cast<object>().Select(value => value.ToString()).ToList();
    }
  }
}
