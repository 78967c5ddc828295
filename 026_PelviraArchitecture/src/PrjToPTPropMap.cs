/*
 * Tells which node properties of a style category count as position properties, using a table
 * built once in the static constructor.
 */
using System.Collections.Generic;
using System.Linq;

namespace Pelvira.Architecture
{
    static class PrjToPTPropMap
    {
        static readonly Dictionary<StyleCategory, IEnumerable<string>> positionPropertyPrjNames =
            new Dictionary<StyleCategory, IEnumerable<string>>();

        static PrjToPTPropMap()
        {
            // The wall list repeats, as literals, the values of PropertyNames.Wall StartPoint,
            // EndPoint, IsArc and Bulge.
            positionPropertyPrjNames[StyleCategory.Wall] =
                new List<string>
                    {
                        "Start point",
                        "End point",
                        "is_arc",
                        "bulge",
                    };
            positionPropertyPrjNames[StyleCategory.Column] =
                new List<string>
                    {
                    };
            positionPropertyPrjNames[StyleCategory.Door] =
                new List<string>
                    {
                    };
            positionPropertyPrjNames[StyleCategory.Window] =
                new List<string>
                    {
                    };

        }

        /// <summary>
        /// True only when the category has a list containing the exact name, compared
        /// case-sensitively. Example: (Wall, "bulge") is true, while (Wall, "Bulge") and (Wall,
        /// "Height") are false. The column, door and window lists are empty, so every name gives
        /// false for them, as it does for categories with no entry.
        /// </summary>
        internal static bool IsPositionProperty(StyleCategory productType, string propertyName)
        {
            if (positionPropertyPrjNames.TryGetValue(productType, out IEnumerable<string> propNames)
                && propNames != null && propNames.Contains(propertyName))
            {
                return true;
            }
            return false;
        }
    }
}
