/*
 * Declares the contract for moving measured values between strings and numbers per
 * MeasureCategory: unit factors and unit strings, a validity check, parsing to double and
 * formatting back to string. Overloads differ only by added arguments, so callers pick the one
 * that fixes as many units and display options as they need.
 */
using System.Linq;
using System.ComponentModel;

namespace Pelvira.Units
{
    [DesignTimeVisible(false)]
    public interface IUnitFormater
    {
        /// <summary>
        /// This overload names no target unit, so the implementation decides which unit the factor
        /// is relative to.
        /// </summary>
        double GetUnitFactor(MeasureCategory category, Name from);
        double GetUnitFactor(MeasureCategory category, Name from, Name to);
        string GetUnitString(MeasureCategory category);
        string GetUnitString(MeasureCategory category, Name from);
        string GetUnitString(MeasureCategory category, Name from, bool forControls);

        /// <summary>
        /// A separate check lets callers test input before ParseUnit, since the interface does not
        /// say how ParseUnit reports bad input.
        /// </summary>
        bool HasValidUnitString(string value, MeasureCategory category);
        double ParseUnit(string value, MeasureCategory category);
        double ParseUnit(string value, MeasureCategory category, Name inUnit);
        double ParseUnit(string value, MeasureCategory category, Name inUnit, Name outUnit);
        /// <summary>
        /// The value arrives as a string; longer overloads add units, modes, zero suppression,
        /// display format, precision and direction.
        /// </summary>
        string FormatValue(string value, MeasureCategory category);
        string FormatValue(string value, MeasureCategory category, Name inUnit);
        string FormatValue(string value, MeasureCategory category, Name inUnit, int precision);
        string FormatValue(string value, MeasureCategory category, Name inUnit, Name outUnit);
        string FormatValue(string value, MeasureCategory category, Name inUnit, Name outUnit, AngularMode angMode, LinearMode linMode);
        string FormatValue(string value, MeasureCategory category, Name inUnit, Name outUnit, AngularMode angMode, LinearMode linMode, LinearSuppressZero lsz, AngularSuppressZero asz);
        string FormatValue(string value, MeasureCategory category, Name inUnit, Name outUnit, AngularMode angMode, LinearMode linMode, LinearSuppressZero lsz, AngularSuppressZero asz, DisplayFormat displayFormat);
        string FormatValue(string value, MeasureCategory category, Name inUnit, Name outUnit, AngularMode angMode, LinearMode linMode, LinearSuppressZero lsz, AngularSuppressZero asz, DisplayFormat displayFormat, int precision);
        string FormatValue(string value, MeasureCategory category, Name inUnit, Name outUnit, AngularMode angMode, LinearMode linMode, LinearSuppressZero lsz, AngularSuppressZero asz, DisplayFormat displayFormat, int precision, int angularDirection);
    }
}
