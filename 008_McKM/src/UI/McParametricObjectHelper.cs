/*
 * Reads and writes named values of a parametric object. Designation and plate thickness come from
 * its public values, falling back to its protected ones, while standard and parameter codes are
 * entity object properties. Every getter returns an empty string when the object is null, the
 * value is missing or it has the wrong type.
 */
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Objects;

namespace McKM.UI
{
    public class McParametricObjectHelper
    {
        public static string DESIGNATION = "Designation";
        public static string PRM_CODES = "PrmCodes";
        public static string PLATE_THICKNESS = "t";

        public static string GetDesignation(McParametricObject po)
        {
            if (po != null)
            {
                // Names are matched with string.Compare, which is case-sensitive and
                // culture-aware; the first matching public value wins over any protected one.
                ExValue desValue = po.Public.FirstOrDefault(x => string.Compare(x.Name, DESIGNATION) == 0);
                if (desValue == null)
                    desValue = po.Protected.FirstOrDefault(x => string.Compare(x.Name, DESIGNATION) == 0);

                // A designation stored as a non-string value yields an empty string, not its text.
                if (desValue != null && desValue.ValueType == Pelvira.Services.ValTps.STR)
                    return desValue.AsString;
            }
            return string.Empty;
        }

        public static string Get_PlateThickness(McParametricObject po)
        {
            if (po != null)
            {
                ExValue thickness = po.Public.FirstOrDefault(x => string.Compare(x.Name, PLATE_THICKNESS) == 0);
                if (thickness == null)
                    thickness = po.Protected.FirstOrDefault(x => string.Compare(x.Name, PLATE_THICKNESS) == 0);

                // The number is formatted with the current culture, so 2.5 can read "2,5" under a
                // comma-decimal culture.
                if (thickness != null && thickness.ValueType == Pelvira.Services.ValTps.NUM)
                    return thickness.AsNumber.ToString();
            }
            return string.Empty;
        }


        public static string GetStandard(McParametricObject po)
        {
            if (po != null)
            {
                McProperty strStandard_McProperty = po.DbEntity.ObjectProperties.GetProperty("strStandard");
                if (strStandard_McProperty != null)
                {
                    object val = strStandard_McProperty.GetValue();
                    // Any non-null value is accepted here and turned to text, unlike GetPrmCodes,
                    // which accepts only strings.
                    if (val != null)
                        return val.ToString();
                }
            }
            return string.Empty;
        }

        public static string GetPrmCodes(McParametricObject po)
        {
            if (po != null)
            {
                McProperty PrmCodes_McProperty = po.DbEntity.ObjectProperties.GetProperty(PRM_CODES);
                if (PrmCodes_McProperty != null)
                {
                    object val = PrmCodes_McProperty.GetValue();
                    if (val is string)
                        return val as string;
                }
            }
            return string.Empty;
        }

        public static bool SetPrmCodes(McParametricObject po, string strValue)
        {
            // A null string is refused and reported as false, while an empty string is written.
            if (po != null && strValue != null)
            {
                po.DbEntity.ObjectProperties[PRM_CODES] = strValue;
                return true;
            }
            return false;
        }
    }
}
