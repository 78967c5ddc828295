/*
 * Turns three zone-classification enums into Russian display labels. The environment-type overload
 * builds a comma-separated list from a bit-combined value. The explosive and flammable zone
 * overloads each map one value to a fixed code. Any value with no label throws
 * ArgumentOutOfRangeException, whose message names the value and its type.
 */
using System;
using System.Linq;

namespace LorreVan
{
    public static class PUE7EnumExtensions
    {
        public static string GetValueString(this PUE7EnvironmentTypes val)
        {
            string result = null;
            // Picks every declared member whose bits all lie inside val, in Enum.GetValues order,
            // which sorts by underlying value. Each match then goes through the switch on its own.
            foreach (PUE7EnvironmentTypes v in Enum.GetValues(typeof(PUE7EnvironmentTypes)).Cast<PUE7EnvironmentTypes>().Where(a => (a & val) == a))
                switch (val & v)
                {
                    case PUE7EnvironmentTypes.Dry:
                        // Each label is prefixed with ", " so the list can be built by plain
                        // appending. The leading separator is cut off once at the end.
                        result += ", Сухая среда";
                        break;
                    case PUE7EnvironmentTypes.Moist:
                        result += ", Влажная среда";
                        break;
                    case PUE7EnvironmentTypes.Damp:
                        result += ", Сырая среда";
                        break;
                    case PUE7EnvironmentTypes.Wet:
                        result += ", Особо сырая среда";
                        break;
                    case PUE7EnvironmentTypes.Hot:
                        result += ", Жаркая среда";
                        break;
                    case PUE7EnvironmentTypes.DustyConductive:
                        result += ", Пыльная с токопроводящей пылью среда";
                        break;
                    case PUE7EnvironmentTypes.DustyUnconductive:
                        result += ", Пыльная с токонепроводящей пылью среда";
                        break;
                    case PUE7EnvironmentTypes.ChemicalOrOrganic:
                        result += ", Химически активная или органическая среда";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(string.Format("Текстовое представление для значения {0} типа {1} не задано", val.ToString(), val.GetType().Name));
                }
            // Drops the first ", ". Example: Dry combined with Hot gives ", Сухая среда, Жаркая
            // среда", which is returned as "Сухая среда, Жаркая среда".
            return result.Substring(2);
        }

        public static string GetValueString(this PUE7ExplosiveZoneCategory val)
        {
            // Each category maps to a code with the В- prefix. Any other value, including a
            // numeric cast with no matching member, falls to default and throws.
            switch (val)
            {
                case PUE7ExplosiveZoneCategory.I:
                    return "В-I";
                case PUE7ExplosiveZoneCategory.Ia:
                    return "В-Iа";
                case PUE7ExplosiveZoneCategory.Ib:
                    return "В-Iб";
                case PUE7ExplosiveZoneCategory.Ig:
                    return "В-Iг";
                case PUE7ExplosiveZoneCategory.II:
                    return "В-II";
                case PUE7ExplosiveZoneCategory.IIa:
                    return "В-IIа";
                default:
                    throw new ArgumentOutOfRangeException(string.Format("Текстовое представление для значения {0} типа {1} не задано", val.ToString(), val.GetType().Name));
            }
        }

        public static string GetValueString(this PUE7FlameableZoneCategory val)
        {
            // Same pattern with the П- prefix, for the four flammable-zone categories.
            switch (val)
            {
                case PUE7FlameableZoneCategory.I:
                    return "П-I";
                case PUE7FlameableZoneCategory.II:
                    return "П-II";
                case PUE7FlameableZoneCategory.IIa:
                    return "П-IIа";
                case PUE7FlameableZoneCategory.III:
                    return "П-III";
                default:
                    throw new ArgumentOutOfRangeException(string.Format("Текстовое представление для значения {0} типа {1} не задано", val.ToString(), val.GetType().Name));
            }
        }
    }
}
