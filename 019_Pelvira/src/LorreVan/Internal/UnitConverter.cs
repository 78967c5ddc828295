/*
 * Converts numeric values and geometry between units, and formats IFC property values as text.
 * NeedToConvert is the gate: it checks the unit pair with UnitsAreConvertible and the value with
 * IsNumber, and throws if the units are incompatible. The ConvertValue overloads then work down a
 * chain: a Contour goes to Polyline3d, then to Point3d, then to double, and finally to
 * ConvertionFormula. Each unit supplies three inputs to that formula: a factor, an SI prefix
 * exponent and, for a ShiftedUnit, a shift. The class holds no state, and its private constructor
 * leaves only static members.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Pelvira.Geometry;
using Xbim.Ifc2x3.MaterialResource;
using Xb = Xbim.Ifc2x3;
using Xbim.Ifc2x3.PropertyResource;

using Xbim.Ifc2x3.MeasureResource;


namespace LorreVan.Internal
{
	using System;
	using System.Linq;
	using Xbim.Presentation;
	using Xbim.IO;
	using Xbim.Ifc2x3.SharedBldgElements;
	using Xbim.Ifc2x3.MeasureResource;
	using Xbim.Ifc2x3.PropertyResource;
	using Xbim.Ifc2x3.Extensions;
	using Xbim.Ifc2x3.ExternalReferenceResource;

	/// <summary>
	/// Предоставляет функции конвертирования единиц измерения. 
	/// </summary>
	internal class UnitConverter
	{
		private UnitConverter(){

		}

		/// <summary>
		/// Returns the text of a simple property's value and, through valueType, the runtime type
		/// of a representative element. It returns an empty string and a null type when no branch
		/// applies or the values are missing.
		/// </summary>
		private static string ValueToString(IfcProperty property, out Type valueType){
			var PropValue ="";
			valueType = null;
			
			if (property is IfcSimpleProperty)
			{
				if (property is IfcPropertySingleValue && (property as IfcPropertySingleValue).NominalValue != null)
				{
					IfcPropertySingleValue temp = (property as IfcPropertySingleValue);
					PropValue = temp.NominalValue.ToString();
					valueType = temp.NominalValue.GetType();
				}
				if (property is IfcPropertyListValue && (property as IfcPropertyListValue).ListValues != null)
				{
					IfcPropertyListValue temp = (property as IfcPropertyListValue);
					PropValue = "{ ";
					// Builds "{ a, b, c }" by adding a comma after every element that differs from
					// the last one.
					PropValue += temp.ListValues.Aggregate("", (val, next) => val += next.ToString() + (next != temp.ListValues.Last() ? ", " : "")); 
					PropValue += " }";
					if (temp.ListValues.Count > 0)
					{
						valueType = temp.ListValues.First().GetType();
					}
				}
				if (property is IfcPropertyEnumeratedValue && (property as IfcPropertyEnumeratedValue).EnumerationValues != null)
				{
					IfcPropertyEnumeratedValue temp = (property as IfcPropertyEnumeratedValue);
					PropValue = "{ ";
					PropValue = temp.EnumerationValues.Aggregate("{ ", (val, next) => val += next.ToString() + (next != temp.EnumerationValues.Last() ? " | " : ""));
					PropValue += " }";
					if (temp.EnumerationValues.Count > 0)
					{
						valueType = temp.EnumerationValues.First().GetType();
					}
				}
				if (property is IfcPropertyBoundedValue)
				{
					IfcPropertyBoundedValue temp = (property as IfcPropertyBoundedValue);
					PropValue = "";
					// A missing bound prints as "?", so a value with no upper bound reads "[ 1, ?
					// ]".
					PropValue += "[ " + (temp.LowerBoundValue != null ? temp.LowerBoundValue.ToString() : "?") + ", ";
					PropValue += (temp.UpperBoundValue != null ? temp.UpperBoundValue.ToString() : "?") + " ]";
					// The upper bound decides the type, and the lower bound is used only when the
					// upper one is null.
					if (temp.UpperBoundValue != null)
					{
						valueType = temp.UpperBoundValue.GetType();
					}
					else if (temp.LowerBoundValue != null)
					{
						valueType = temp.LowerBoundValue.GetType();
					}
				}
				if (property is IfcPropertyTableValue)
				{
					IfcPropertyTableValue temp = (property as IfcPropertyTableValue);
					PropValue = "";
					if (temp.DefiningValues != null && temp.DefinedValues != null)
					{
						// Pairs entries by index into "{ x, y }, { x2, y2 }", reading
						// DefinedValues at each index of DefiningValues.
						for (int i = 0; i < temp.DefiningValues.Count; i++)
						{
							PropValue += "{ " + temp.DefiningValues[i].ToString() + ", " + temp.DefinedValues[i].ToString() + " }";
							if (i != temp.DefiningValues.Count - 1)
							{
								PropValue += ", ";
							}
						}
					}
				}
				if (property is IfcPropertyReferenceValue)
				{
					throw new NotImplementedException();
				}
				if (property is IfcComplexProperty)
				{
					throw new NotImplementedException();
				}
			}
			return PropValue;
		}

		/// <summary>
		/// Определяет необходимость конвертации.
		/// </summary>
		/// <param name="value">Конвертируемое значение.</param>
		/// <param name="fromUnit">Единицы исходного измерения.</param>
		/// <param name="toUnit">Единицы конвертируемого измерения.</param>
		/// <returns>Истина, если значение требует конвертации.</returns>
		public static bool NeedToConvert(object value, Unit fromUnit, Unit toUnit)
		{
			// The units are checked before the null test, so incompatible units throw even when
			// value is null.
			if (UnitsAreConvertible(fromUnit, toUnit)) {
				if (value == null) { return false; }
				// Convertible units with a non-numeric value are an error rather than a "no"
				// answer.
				if (!IsNumber(value)) { throw new ArgumentException(string.Format("Ошибка конвертации единиц измерения. Единицы измерения требуют конвертации (из {0} в {1}), но значение не является числовым ({2}).", fromUnit.ToString(), toUnit.ToString(), value.ToString())); }
				return true;
			}
			return false;
		}
		private static bool IsNumber(object obj)
		{
			if (obj == null) { return false; }
			var type = obj.GetType();
			type = Nullable.GetUnderlyingType(type) ?? type; // handle nullables
			// Because && binds tighter than ||, the decimal test stands apart, and decimal counts
			// as a number even though it is not primitive.
			return type.IsPrimitive && type != typeof(Boolean) && type != typeof(Char) && type != typeof(IntPtr) && type != typeof(UIntPtr) || type == typeof(Decimal); // all primitives are numbers except bool, char and pointers; decimal is a number too
		}
		private static bool UnitsAreConvertible(Unit unit1, Unit unit2)
		{
			// It returns false without throwing when both units are null or both are undefined. It
			// throws when exactly one is null, or when the runtime type, category or
			// dimensionality differs.
			if (unit1 == null && unit2 == null) { return false; }
			if (unit1 == null || unit2 == null) { throw new ArgumentException(string.Format("Ошибка конвертации единиц измерения. Параметры имеют недопустимые значения: fromUnit={0} toUnit={1}.", unit1 != null ? unit1.ToString() : "null" , unit2 != null ? unit2.ToString() : "null")); }
			if (unit1.GetType() != unit2.GetType()) { throw new ArgumentException(string.Format("Ошибка конвертации единиц измерения. Единицы измерения принадлежат несовместимым типам: fromUnit({0}) toUnit({1}).", unit1.GetType().ToString(), unit2.GetType().ToString())); }
			//Одинаковые типы в любом случае.
			if (unit1.UnitCategory != unit2.UnitCategory) { throw new ArgumentException(string.Format("Ошибка конвертации единиц измерения. Единицы измерения принадлежат несовместимым категориям: fromUnit({0}) toUnit({1}).", unit1.UnitCategory.ToString(), unit2.UnitCategory.ToString())); }
			if (unit1.Dimensionality != unit2.Dimensionality) { throw new ArgumentException(string.Format("Ошибка конвертации единиц измерения. Единицы измерения принадлежат различным размерностям: fromUnit({0}) toUnit({1}).", unit1.Dimensionality.ToString(), unit2.Dimensionality.ToString())); } 
			if (!unit1.IsDefined && !unit2.IsDefined) { return false; }
			return true;
		}

		/// <summary>
		/// Конвертирует значение единицы измерения, не учитывая дополнительных преобразований.
		/// </summary>
		/// <param name="value">Конвертируемое значение.</param>
		/// <param name="fromUnit">Единицы исходного измерения.</param>
		/// <param name="toUnit">Единицы конвертируемого измерения.</param>
		/// <returns>Результат конвертации значения.</returns>
		internal static double ConvertValue(double value, Unit fromUnit, Unit toUnit)
		{
			// Only fromUnit's dimensionality is read. A pair that has passed UnitsAreConvertible
			// through NeedToConvert has equal dimensionality on both sides.
			double dimensionality = fromUnit.Dimensionality;

			double fromConvFactor = fromUnit.ConvertionFactorToSiUnit;
			double fromPrefix = fromUnit.SiPrefixExponent;
			// A unit that is not a ShiftedUnit contributes a shift of 0, so the formula reduces to
			// plain scaling.
			double fromSiUnitRelShift = (fromUnit is ShiftedUnit) ? (fromUnit as ShiftedUnit).SiUnitShift : 0.0;

			double toConvFactor = toUnit.ConvertionFactorToSiUnit;
			double toPrefix = toUnit.SiPrefixExponent;
			double toSiUnitRelShift = (toUnit is ShiftedUnit) ? (toUnit as ShiftedUnit).SiUnitShift : 0.0;

			return ConvertionFormula(value, dimensionality, fromConvFactor, fromPrefix, fromSiUnitRelShift, toConvFactor, toPrefix, toSiUnitRelShift);
		}
		private static double ConvertionFormula(double v0, double d, double c0, double e0, double s0, double c1, double e1, double s1)
		{
			// The formula takes the d-th root of v0, scales it by the source prefix, adds the
			// source shift and multiplies by c0 to reach SI. It then subtracts c1*s1, divides by
			// 10^e1*c1 and raises the result back to the power d. For example, v0=4, d=2, e0=-2
			// and c0=1 with a plain target give sqrt(4)=2, then 0.02, then 0.0004. For shifts,
			// v0=10, s0=2 and s1=2 with c=1 and e=0 give 12 in SI and 10 back. A negative v0 with
			// d=2 yields NaN from Math.Pow.
			return Math.Pow(((Math.Pow(10,e0) * Math.Pow(v0, 1.0/d) + s0) * c0 - (c1 * s1)) / (Math.Pow(10,e1) * c1), d);
		}

		internal static Contour ConvertValue(Contour value, Unit fromUnit, Unit toUnit)
		{
			// Builds a new contour, converting the outer loop and then each inner loop in order,
			// so the input contour is left as it was.
			Contour res = new Contour();
			res.Outer = ConvertValue(value.Outer, fromUnit, toUnit);
			foreach (var contour in value.Inner)
			{
				res.Inner.Add(ConvertValue(contour, fromUnit, toUnit));
			}
			return res;
		}
		internal static Polyline3d ConvertValue(Polyline3d value, Unit fromUnit, Unit toUnit)
		{
			// Points are replaced in the clone one by one, each being converted as a Point3d.
			Polyline3d res = (Polyline3d)value.Clone();
			for (int i = 0; i < res.Points.Count; i++)
			{
				Point3d point = res.Points[i];
				res.Points[i] = ConvertValue(point, fromUnit, toUnit);
			}
			return res;
		}
		internal static Point3d ConvertValue(Point3d value, Unit fromUnit, Unit toUnit)
		{
			// Each coordinate is converted on its own with the same unit pair.
			return new Point3d(ConvertValue(value.X, fromUnit, toUnit), ConvertValue(value.Y, fromUnit, toUnit), ConvertValue(value.Z, fromUnit, toUnit));
		}
	}
}
