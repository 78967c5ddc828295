/*
 * Converts values of two category enums to the letter codes used to display them, and throws for
 * any value that has no code.
 */
using System;

namespace LorreVan
{
  public static class NPBEnumExtensions
  {
    public static string GetValueString(this NPB105_03_SpaceCategory val)
    {
      // Space categories split В into four subclasses, so V1 to V4 yield the letter followed by
      // its digit; for example, V3 gives "В3".
      switch (val)
      {
        case NPB105_03_SpaceCategory.A: return "А";
        case NPB105_03_SpaceCategory.B: return "Б";
        case NPB105_03_SpaceCategory.V1: return "В1";
        case NPB105_03_SpaceCategory.V2: return "В2";
        case NPB105_03_SpaceCategory.V3: return "В3";
        case NPB105_03_SpaceCategory.V4: return "В4";
        case NPB105_03_SpaceCategory.G: return "Г";
        case NPB105_03_SpaceCategory.D: return "Д";
        // Any value outside the listed cases, such as an integer cast to the enum, ends here
        // instead of returning null or an empty string.
        default: throw new ArgumentOutOfRangeException($"Текстовое представление для значения {val.ToString()} типа {val.GetType().Name} не задано");
      }
    }

    public static string GetValueString(this NPB105_03_BuildingCategory val)
    {
      // Building categories have a single В with no subdivisions, unlike space categories.
      switch (val)
      {
        case NPB105_03_BuildingCategory.A: return "А";
        case NPB105_03_BuildingCategory.B: return "Б";
        case NPB105_03_BuildingCategory.V: return "В";
        case NPB105_03_BuildingCategory.G: return "Г";
        case NPB105_03_BuildingCategory.D: return "Д";
        default: throw new ArgumentOutOfRangeException($"Текстовое представление для значения {val.ToString()} типа {val.GetType().Name} не задано");
      }
    }
  }
}
