using System;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.Units
{
    public partial class UnitOfMeasure
    {
        internal static partial class UnitInfoCollection
        {
            /// <summary>
            /// The factor of a unit to its SI unit as a mantissa and a power of ten: the value
            /// components along a chain of conversion-based units, times the prefix of the SI unit
            /// at its end (raised to the unit's dimension for areas and volumes).
            /// </summary>
            private static void GetDeepConvertionFactor(IIfcUnit unit, out int powerOfTen, out double convertionFactor)
            {
                powerOfTen = 0;
                convertionFactor = 1.0;
                var current = unit;
                while (current is IIfcConversionBasedUnit converted && converted.ConversionFactor != null)
                {
                    convertionFactor *= System.Convert.ToDouble(converted.ConversionFactor.ValueComponent.Value);
                    current = converted.ConversionFactor.UnitComponent;
                }
                if (current is IIfcSIUnit si)
                    powerOfTen += GetSiPrefixExponent(si.Prefix) * GetUnitDimension(si);
                if (convertionFactor != 0.0)
                {
                    var power = (int)Math.Floor(Math.Log10(Math.Abs(convertionFactor)) + 1e-9);
                    convertionFactor /= Math.Pow(10, power);
                    powerOfTen += power;
                }
            }
        }
    }
}
