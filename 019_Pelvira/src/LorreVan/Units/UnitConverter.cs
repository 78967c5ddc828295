/*
 * Turns IFC property values into display text and converts numbers and geometry between units of
 * measure. Unit conversion runs in two steps: NeedToConvert checks that both units are compatible
 * and that the value is numeric, and the ConvertValue overloads then apply one power-law formula.
 * The contour, polyline and point overloads break geometry down into single coordinates, which the
 * double overload converts one at a time. ValueToString is separate from the conversion path and
 * only formats property values.
 */
using System;
using System.Linq;
using Xbim.Ifc4.Interfaces;

using LorreVan.Internal;

namespace LorreVan.Units
{
    static class UnitConverter
    {
        /// <summary>
        /// Builds a text form of a simple IFC property and reports the runtime type of its first or
        /// bound value through valueType. It returns an empty string and a null type for non-simple
        /// properties and for properties with no values.
        /// </summary>
        private static string ValueToString(IIfcProperty property, out Type valueType)
        {
            string strVal = "";
            valueType = null;

            if (property is IIfcSimpleProperty) {
                #region SingleValue
                if (property is IIfcPropertySingleValue propSV) {
                    if (propSV.NominalValue != null) {
                        strVal = propSV.NominalValue.ToString();
                        valueType = propSV.NominalValue.GetType();
                    }
                }
                #endregion

                #region ListValue
                if (property is IIfcPropertyListValue propLV) {
                    if (propLV.ListValues != null) {
                        strVal = "{ ";
                        // Joins the items as "{ a, b, c }". An item gets no separator after it
                        // only when it is the same object as Last(), which the != operator
                        // decides.
                        strVal += propLV.ListValues.Aggregate("", (val, next) => val += next.ToString() + (next != propLV.ListValues.Last() ? ", " : ""));
                        strVal += " }";
                        // An empty list still yields "{  }" but leaves valueType null.
                        if (propLV.ListValues.Count > 0) {
                            valueType = propLV.ListValues.First().GetType();
                        }
                    }
                }
                #endregion

                #region EnumeratedValue
                if (property is IIfcPropertyEnumeratedValue propEV) {
                    if (propEV.EnumerationValues != null) {
                        strVal = "{ ";
                        strVal += propEV.EnumerationValues.Aggregate("", (val, next) => val += next.ToString() + (next != propEV.EnumerationValues.Last() ? " | " : ""));
                        strVal += " }";
                        if (propEV.EnumerationValues.Count > 0) {
                            valueType = propEV.EnumerationValues.First().GetType();
                        }
                    }
                }
                #endregion

                #region BoundedValue
                if (property is IIfcPropertyBoundedValue propBV) {
                    strVal = "";
                    // A missing bound shows as "?", so a range with no lower bound and an upper
                    // bound of 5 reads "[ ?, 5 ]".
                    strVal += "[ " + (propBV.LowerBoundValue != null ? propBV.LowerBoundValue.ToString() : "?") + ", ";
                    strVal += (propBV.UpperBoundValue != null ? propBV.UpperBoundValue.ToString() : "?") + " ]";
                    // The type comes from the upper bound first and falls back to the lower bound
                    // when the upper one is absent.
                    if (propBV.UpperBoundValue != null) {
                        valueType = propBV.UpperBoundValue.GetType();
                    }
                    else if (propBV.LowerBoundValue != null) {
                        valueType = propBV.LowerBoundValue.GetType();
                    }
                }
                #endregion

                #region TabularValue
                // Table values become "{ defining, defined }" pairs joined by ", ". valueType is
                // not set for tables and stays null.
                if (property is IIfcPropertyTableValue propTV) {
                    strVal = "";
                    #region Определяемые и определенные значения
                    if (propTV.DefiningValues != null && propTV.DefinedValues != null) {
                        // Pairs are matched by index, and the loop length comes from
                        // DefiningValues alone.
                        for (int i = 0; i < propTV.DefiningValues.Count; i++) {
                            strVal += "{ " + propTV.DefiningValues[i].ToString() + ", " + propTV.DefinedValues[i].ToString() + " }";
                            if (i != propTV.DefiningValues.Count - 1) {
                                strVal += ", ";
                            }
                        }
                    }
                    #endregion
                }
                #endregion

                #region ReferenceValue
                if (property is IIfcPropertyReferenceValue propRV) {
                    throw new NotImplementedException();
                }
                #endregion
            }

            return strVal;
        }

        /// <summary>
        /// Returns true only when the units are compatible, at least one of them is defined, and a
        /// non-null numeric value is present. It returns false when both units are null, when
        /// neither unit is defined, or when the value is null. Incompatible units or a non-numeric
        /// value raise ArgumentException.
        /// </summary>
        public static bool NeedToConvert(object value, UnitOfMeasure fromUnit, UnitOfMeasure toUnit)
        {
            if (IsConversionPossible(fromUnit, toUnit))
            {
                // если конвертация возможна, но значение не указано – нечего конвертировать
                if (value == null)
                {
                    return false;
                }

                // если конвертация возможна и нужна, но значение не является числовым, конвертация по сути не возможна
                if (!IsNumber(value))
                {
                    // A non-numeric value is treated as an error here, not as a reason to skip
                    // conversion, because the units say a conversion is required.
                    throw new ArgumentException(string.Format(
                        "Ошибка конвертации единиц измерения. Единицы измерения требуют конвертации (из {0} в {1}), но значение не является числовым ({2}).",
                        fromUnit.ToString(),
                        toUnit.ToString(),
                        value.ToString()));
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Treats integral and floating-point primitives as numbers, plus decimal, and excludes
        /// bool, char and the pointer-sized types.
        /// </summary>
        private static bool IsNumber(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            Type typeToCheck = obj.GetType();

            // Если это Nullable<T>, берем T
            typeToCheck = Nullable.GetUnderlyingType(typeToCheck) ?? typeToCheck;

            // && binds tighter than ||, so decimal is accepted as its own case. It has to be
            // listed separately because decimal is not a primitive type.
            return typeToCheck.IsPrimitive &&
                   typeToCheck != typeof(bool) &&
                   typeToCheck != typeof(char) &&
                   typeToCheck != typeof(IntPtr) &&
                   typeToCheck != typeof(UIntPtr) ||
                   typeToCheck == typeof(decimal);
        }

        /// <summary>
        /// The checks run in a fixed order: null units, then runtime type, then category, then
        /// dimensionality, then IsDefined. The first mismatch throws, so the error message names
        /// the earliest failing check.
        /// </summary>
        private static bool IsConversionPossible(UnitOfMeasure unit1, UnitOfMeasure unit2)
        {
            if (unit1 == null && unit2 == null)
            {
                return false;
            }

            // Exactly one null unit counts as bad input, while two null units simply mean there is
            // nothing to convert.
            if (unit1 == null || unit2 == null)
            {
                throw new ArgumentException(string.Format(
                    "Ошибка конвертации единиц измерения. Параметры имеют недопустимые значения: fromUnit={0} toUnit={1}.",
                    unit1 == null ? "null" : unit1.ToString(),
                    unit2 == null ? "null" : unit2.ToString()));
            }

            // единицы измерения должны быть одного TypeName
            if (unit1.GetType() != unit2.GetType())
            {
                throw new ArgumentException(string.Format(
                    "Ошибка конвертации единиц измерения. Единицы измерения принадлежат несовместимым типам: fromUnit({0}) toUnit({1}).",
                    unit1.GetType().ToString(),
                    unit2.GetType().ToString()));
            }

            // единицы измерения должны быть одной категории
            if (unit1.UnitCategory != unit2.UnitCategory)
            {
                throw new ArgumentException(string.Format(
                    "Ошибка конвертации единиц измерения. Единицы измерения принадлежат несовместимым категориям: fromUnit({0}) toUnit({1}).",
                    unit1.UnitCategory.ToString(),
                    unit2.UnitCategory.ToString()));
            }

            // единицы измерения должны быть одинаковой геометрической размерности
            if (unit1.Dimensionality != unit2.Dimensionality)
            {
                throw new ArgumentException(string.Format(
                    "Ошибка конвертации единиц измерения. Единицы измерения принадлежат различным размерностям: fromUnit({0}) toUnit({1}).",
                    unit1.Dimensionality.ToString(),
                    unit2.Dimensionality.ToString()));
            }

            // Units that match in every respect but are both undefined give no usable scale, so no
            // conversion happens.
            if (!unit1.IsDefined && !unit2.IsDefined)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gathers each unit's SI factor, decimal prefix exponent and dimensionality. The shift is
        /// read only from ShiftedUnit instances and is 0 for every other unit. The target's
        /// dimensionality is not read, because IsConversionPossible has already required it to
        /// equal the source's.
        /// </summary>
        internal static double ConvertValue(double value, UnitOfMeasure fromUnit, UnitOfMeasure toUnit)
        {
            double fromUnitDimensionality = fromUnit.Dimensionality;
            double fromUnitConvertionFactorToSiUnit = fromUnit.ConvertionFactorToSiUnit;
            double fromUnitSiPrefixExponent = fromUnit.SiPrefixExponent;
            var shiftedFrom = fromUnit as ShiftedUnit;
            double fromUnitSiUnitShift = shiftedFrom != null ? shiftedFrom.SiUnitShift : 0;

            double toUnitConvertionFactorToSiUnit = toUnit.ConvertionFactorToSiUnit;
            double toUnitSiPrefixExponent = toUnit.SiPrefixExponent;
            var shiftedTo = toUnit as ShiftedUnit;
            double toUnitSiUnitShift = shiftedTo != null ? shiftedTo.SiUnitShift : 0;

            double convertedValue = ConvertionFormula(value,
                fromUnitDimensionality,
                fromUnitConvertionFactorToSiUnit, fromUnitSiPrefixExponent, fromUnitSiUnitShift,
                toUnitConvertionFactorToSiUnit, toUnitSiPrefixExponent, toUnitSiUnitShift);

            return convertedValue;
        }

        /// <summary>
        /// Takes the d-th root of the value and scales it by 10^e0. It adds the source shift,
        /// multiplies by the source factor c0 and subtracts the target shift scaled by c1. It then
        /// divides by 10^e1·c1 and raises the result back to power d. Example for an area (d=2):
        /// v0=4, e0=3, c0=c1=1, e1=0, no shifts gives sqrt(4)=2, then 2000, then 2000²=4,000,000.
        /// Because Math.Pow returns NaN for a negative base with a fractional exponent, a negative
        /// v0 with d=2 gives NaN.
        /// </summary>
        private static double ConvertionFormula(double v0, double d, double c0, double e0, double s0, double c1, double e1, double s1)
        {
            return Math.Pow(
                 (((Math.Pow(10, e0) * Math.Pow(v0, 1 / d) + s0) *
                  c0 - c1 * s1) / (Math.Pow(10, e1) * c1)), d);
        }

        /// <summary>
        /// Builds a new contour with a converted outer polyline and a converted copy of each inner
        /// polyline, in the same order.
        /// </summary>
        internal static Contour ConvertValue(Contour value, UnitOfMeasure fromUnit, UnitOfMeasure toUnit)
        {
            Contour cont = new Contour();
            cont.Outer = ConvertValue(value.Outer, fromUnit, toUnit);
            foreach (Pelvira.Geometry.Polyline3d polyline in value.Inner) {
                cont.Inner.Add(ConvertValue(polyline, fromUnit, toUnit));
            }
            return cont;
        }


        internal static Pelvira.Geometry.Polyline3d ConvertValue(Pelvira.Geometry.Polyline3d value, UnitOfMeasure fromUnit, UnitOfMeasure toUnit)
        {
            // Works on a clone and replaces each point by index, so the result is a separate
            // polyline object from value.
            Pelvira.Geometry.Polyline3d pl = (Pelvira.Geometry.Polyline3d)value.Clone();

            for (int i = 0; i < pl.Points.Count; i++) {
                var point = pl.Points[i];
                pl.Points[i] = ConvertValue(point, fromUnit, toUnit);
            }
            return pl;
        }

        /// <summary>
        /// Converts each coordinate separately with the same unit pair, so the unit's
        /// dimensionality applies to every axis.
        /// </summary>
        internal static Pelvira.Geometry.Point3d ConvertValue(Pelvira.Geometry.Point3d value, UnitOfMeasure fromUnit, UnitOfMeasure toUnit) {
            return new Pelvira.Geometry.Point3d(ConvertValue(value.X, fromUnit, toUnit),
                                                     ConvertValue(value.Y, fromUnit, toUnit),
                                                     ConvertValue(value.Z, fromUnit, toUnit));
        }
    }
}
