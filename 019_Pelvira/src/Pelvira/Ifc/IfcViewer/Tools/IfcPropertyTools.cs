/*
 * Builds property names for IFC properties. Indexed sets get a one-based suffix on their name, and
 * system names join the prefix, the set name and the property name with dots. GetSafeName can then
 * strip all characters that are neither letters nor digits.
 */
using System.Linq;
using System.Text;

namespace Pelvira.Ifc.IfcViewer.Tools
{
    internal static class IfcPropertyTools
    {
        public const string IfcPropertyNamePrefix = "Ifc";

        /// <summary>
        /// Example: "Ifc.Pset.Fire Rating" becomes "IfcPsetFireRating". A null or empty input gives
        /// an empty string.
        /// </summary>
        public static string GetSafeName(string name)
        {
            var safeName = new StringBuilder();
            if (!string.IsNullOrEmpty(name))
            {
                foreach (var c in name)
                {
                    if (char.IsLetterOrDigit(c))
                    {
                        safeName.Append(c);
                    }
                }
            }
            return safeName.ToString();
        }

        public static string CreateProjectNameForAnIfcProperty(string ifcPropertySetName, string ifcPropertyName)
        {
            return $"{IfcPropertyNamePrefix}.{ifcPropertySetName}.{ifcPropertyName}";
        }

        public static string CreateIfcPropertySetName(string ifcPropertySetName, int ifcPropertySetIndex)
        {
            // The index is zero-based, so "Pset" with index 0 becomes "Pset1", and -1 leaves the
            // name unchanged.
            if (ifcPropertySetIndex != -1) 
                ifcPropertySetName += (ifcPropertySetIndex + 1);
            return ifcPropertySetName;
        }
    }
}
