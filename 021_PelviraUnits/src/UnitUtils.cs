using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Threading;

namespace Pelvira.Units
{
	/// <summary>
	/// The units handling utility class.
	/// Intended to describe currently selected internal
	/// local units, to translate data from internal
	/// to external forms, and to translate data from external
	/// forms into internal.
	/// </summary>
    public static class UnitUtils
    {
        /// <summary>
        /// Current culture for parsing and display
        /// It is used as read-only
        /// Defaults to the Thread.CurrentCulture
        /// </summary>
        internal static CultureInfo g_Culture = Thread.CurrentThread.CurrentCulture;

        /// <summary>
        /// A null culture is rejected and the current culture stays in place.
        /// </summary>
        public static bool SetCulture(CultureInfo culture)
        {
            if (culture == null)
                return false;
            g_Culture = culture;
            return true;
        }

        /// <summary>
        /// Initialization of the unit utilities system.
        /// This function must be called before using any of the UnitUtil APIs
        /// </summary>
        /// <param name="xmlConfigFileName">UnitUtil XML configuration file</param>
        public static void Init(string xmlConfigFileName)
        {
            // This loads the unit table that every lookup below reads, so it must run first.
            MeasureItemDB.Get().Init(xmlConfigFileName);
        }

        /// <summary>
        /// Sets new default value generator.
        /// </summary>
        /// <param name="defaults">Default value generator.</param>
        public static void SetDefaultsGetter(DocumentDefaults defaults)
        {
            g_defaultsGetter = defaults;
        }

        static private DocumentDefaults g_defaultsGetter = null;

        /// <summary>
        /// A test for validity of possible unit input
        /// </summary>
        /// <param name="category">Unit category (linear, areal, volumetric or angular)</param>
        /// <param name="sInputString">A number and/or optional unit</param>
        /// <returns>True if result is valid and false, otherwise</returns>
        public static bool HasValidUnitString(MeasureCategory category, string sInputString)
        {
            return MeasureItemDB.McHasValidUnitString(category, sInputString);
        }

        /// <summary>
        /// Returns multiplier to convert from given category unit into
        /// another unit in the same category
        /// </summary>
        /// <param name="aCategory">Category of dimension</param>
        /// <param name="aFrom">Source unit</param>
        /// <param name="aTo">Destination unit</param>
        /// <returns>Multiplier to convert source into destination</returns>
        public static double GetUnitFactor (MeasureCategory aCategory, Name aFrom, Name aTo)
        {
            if (g_defaultsGetter != null)
            {
                if (aFrom == Name.Default)
                    aFrom = g_defaultsGetter.getUnitName(aCategory);
                if (aTo == Name.Default)
                    aTo = g_defaultsGetter.getUnitName(aCategory);
            }

            // A unit that is still Default or None after the lookup means no conversion, so the
            // factor is the identity 1.0.
            if (aFrom == Name.Default || aTo == Name.Default || aFrom == Name.None || aTo == Name.None)
                return 1.0;

            MeasureItemDB db = MeasureItemDB.Get();

            MeasureItem aSource = db.GetItem(aCategory, aFrom);
            MeasureItem aDest   = db.GetItem(aCategory, aTo);

            if (aSource == null || aDest == null) // ERROR
                return 1.0;
                    
            // Both multipliers convert into the category's common base unit, so the ratio maps
            // source to destination. A source multiplier of 25.4 and a destination multiplier of 1
            // give 25.4.
            return aSource.Multiplier / aDest.Multiplier;
        }

        #region UnitUtils output (GUI) element creating methods
        /// <summary>
        /// Returns the string known to be able to activate given unit into form width
        /// It is intended to drive local format controls
        /// </summary>
        /// <param name="category">Category of the unit</param>
        /// <param name="unit">Unit value</param>
        /// <returns>Parseable string</returns>
        public static string GetUnitString(MeasureCategory category, Name unit)
        {
            return GetUnitString(category, unit, true);
        }

        /// <summary>
        /// Returns the string known to be able to activate given unit
        /// </summary>
        /// <param name="category">Category of the unit</param>
        /// <param name="unit">Unit value</param>
        /// <param name="bForControls">true - for drop down controls, false - any</param>
        /// <returns>Parseable string</returns>
        public static string GetUnitString(MeasureCategory category, Name unit, bool bForControls)
        {
            if (g_defaultsGetter != null)
            {
                if (unit == Name.Default)
                    unit = g_defaultsGetter.getUnitName(category);
            }

            // This marker text is returned when no document defaults can resolve Default.
            if (unit == Name.Default)
                return "=DEFAULT=";

            MeasureItemDB db = MeasureItemDB.Get();
            MeasureItem item = db.GetItem(category, unit, bForControls);
            if (item == null)
            {
                return "";
            }

            return item.MatchString;
        }
        #endregion

        #region UnitUtils formatted output (dimensions) APIs

        /// <summary>
        /// Converts angle from double to string using specified units
        /// </summary>
        /// <param name="srcValue">In degrees</param>
        /// <param name="outValue">Output string</param>
        /// <param name="baseAngle">
        /// Zero angle direction -
        /// it will be rotated using this value
        /// </param>
        /// <param name="direction">
        /// Counting direction
        /// <see cref="McAngleDir"/>
        /// </param>
        /// <param name="angularMode">
        /// Angular mode (from PELVIRA API - currently supported mods are degrees, degrees minutes seconds,
        /// surveyors, radians, and gradians.
        /// <see cref="McAngularMode"/>
        /// </param>
        /// <param name="inputUnit">Input units (Degrees, Radians or Gradians), could be McMeasureUnitName.Default</param>
        /// <param name="precision">Decimal precision of output string</param> 
        /// <param name="dimzin">Zero display suppression</param>
        /// <param name="displayFormat">Display format (<see cref="McMeasureDisplayFormat"/>)</param>
        /// <returns>true - all OK, false - something wrong! check there!</returns>
        public static bool Ang2Str(double srcValue, out string outValue,
                                      double baseAngle, int direction,
                                      AngularMode angularMode,
                                      Name inputUnit,
                                      int precision,
                                      AngularSuppressZero dimzin,
                                      DisplayFormat displayFormat)
        {
            // This text stays in outValue on every early false return that does not set its own
            // error text.
            outValue = "*ERROR*NOT*PARSED*";

            // use default values if default is specified
            if (g_defaultsGetter != null)
            {
                if (displayFormat == DisplayFormat.Default)
                    displayFormat = g_defaultsGetter.DisplayFormat;
                if (angularMode == AngularMode.Default)
                    angularMode = g_defaultsGetter.AngularMode;
                if (precision == -1)
                    precision = g_defaultsGetter.AngularPrecision;
                if (direction == -1)
                    direction = g_defaultsGetter.AngleDirection;
                if (dimzin == AngularSuppressZero.Default)
                    dimzin = g_defaultsGetter.AngularSuppressZero;
                if (DocumentDefaults.isDefaultBaseAngle(baseAngle))
                    baseAngle = g_defaultsGetter.BaseAngle;
            }

            // The input unit is inferred only after the defaults are applied, because the angular
            // mode decides it: radians and gradians keep their own unit and every other mode uses
            // degrees.
            if (inputUnit == Name.Default)
            {
                // An important case - when input unit is not set, we should use output unit!
                if (angularMode == AngularMode.Radians)
                    inputUnit = Name.Radians;
                else if (angularMode == AngularMode.Gradians)
                    inputUnit = Name.Gradians;
                else // Everything else is always in degrees
                    inputUnit = Name.Degrees;
            }

            MeasureItemDB db = MeasureItemDB.Get();
            MeasureItem inputMeasureUnit = db.GetItem(MeasureCategory.Angular, inputUnit);
            if (inputMeasureUnit == null)
            {
                // The *srcValue* is in the internal programming language units - RADIANS
                return false;
            }

            // Any value still at its Default marker means no document defaults were available, and
            // formatting cannot proceed.
            if (displayFormat == DisplayFormat.Default ||
                angularMode == AngularMode.Default ||
                precision == -1 ||
                dimzin == AngularSuppressZero.Default     ||
                DocumentDefaults.isDefaultBaseAngle(baseAngle) ||
                direction == -1)
            {
                // We have Default value somewhere and we must have issued a warning already
                return false;
            }

            // Convert source value into target for processing
            double baseValue = srcValue * inputMeasureUnit.Multiplier;
            double adjValue = baseAngle * inputMeasureUnit.Multiplier;
            // Apply special instructions
            baseValue = ((direction == 1) ? -1.0 : 1.0) * (baseValue - adjValue);
            // Negative results are wrapped into [0, 360) only when a base angle is applied or the
            // count is clockwise. With base 0 and counter-clockwise counting, a negative input
            // stays negative.
            if (Math.Abs(adjValue) > MARGIN ||
                direction == 1)
            {
                while (baseValue < 0.0)
                    baseValue += 360.0;
            }

            double deg = 0,
                    min = 0,
                    sec = 0;
            switch (angularMode)
            {
                case AngularMode.DegMinSec:
                    // This splits decimal degrees into degrees, minutes and seconds. 12.5125 gives
                    // deg 12, frac 0.5125, min 30 and sec 45.
                    deg = Math.Floor (baseValue);
                    double frac = baseValue - deg;
                    min = Math.Floor (frac * 60.0);
                    sec = ((frac * 60.0) - min) * 60.0;
                    switch (precision)
                    {
                        case WHOLEDEGREE:
                            outValue = deg.ToString(g_Culture) + "d";
                            break;
                        case WHOLEMIN:                            
                        case ONEMINDISPL:
                            outValue = string.Format(g_Culture, "{0:F0}d{1:F2}'", deg, min);
                            break;
                        case WHOLESEC:
                            outValue = string.Format(g_Culture, "{0:F0}d{1:F2}'{2:F2}\"", deg, min, sec);
                            break;
                        case TENTH_SEC:
                        case HUND_SEC:
                        case THOU_SEC:
                        case TENT_TH_SEC:
                        case HUND_TH_SEC:
                            // Precision codes 4 to 8 mean 1 to 5 decimals on the seconds, so
                            // precision 6 builds the format F2.
                            outValue = string.Format(g_Culture, "{0:F0}d{1:F2}'{2:F" + (precision-4).ToString(g_Culture) + "}", deg, min, sec);
                            if (dimzin == AngularSuppressZero.SuppTrail ||
                                dimzin == AngularSuppressZero.SuppLeadAndTrail)
                                outValue = outValue.TrimEnd("0".ToCharArray());
                            outValue = outValue + "\"";
                            break;
                        default:
                            outValue = "*ERROR*01*";
                            return false;
                    }
                    return true; // with_Out

                case AngularMode.DecimalDegrees:
                    switch (dimzin)
                    {
                        case AngularSuppressZero.Default:
                        case AngularSuppressZero.DisplayAll:
                            outValue = string.Format(g_Culture, "{0:F" + precision.ToString(g_Culture) + "}", baseValue);
                            break;
                        case AngularSuppressZero.SuppLead:
                            outValue = string.Format(g_Culture, "{0:F" + precision.ToString(g_Culture) + "}", baseValue);
                            break;
                        case AngularSuppressZero.SuppTrail:
                            outValue = MeasureItemDB.McCutTrailingZeroes(baseValue, precision);
                            break;
                        case AngularSuppressZero.SuppLeadAndTrail:
                            outValue = MeasureItemDB.McCutLeadingAndTrailingZeroes(baseValue, precision);
                            break;
                        default:
                            outValue = "*ERROR*02*";
                            return false;
                    }
                    return true; // with_Out

                case AngularMode.Radians:
                    // baseValue is in degrees at this point. 180 gives pi.
                    deg = baseValue * Math.PI / 180.0;
                    switch (dimzin)
                    {
                        case AngularSuppressZero.Default:
                        case AngularSuppressZero.DisplayAll:
                            outValue = string.Format(g_Culture, "{0:F" + precision.ToString(g_Culture) + "}r", deg);
                            break;
                        case AngularSuppressZero.SuppLead:
                            outValue = string.Format(g_Culture, "{0:F" + precision.ToString(g_Culture) + "}r", deg);
                            break;
                        case AngularSuppressZero.SuppTrail:
                            outValue = MeasureItemDB.McCutTrailingZeroes(deg, precision);
                            outValue = outValue + "r";
                            break;
                        case AngularSuppressZero.SuppLeadAndTrail:
                            outValue = MeasureItemDB.McCutLeadingAndTrailingZeroes(deg, precision);
                            outValue = outValue + "r";
                            break;
                        default:
                            outValue = "*ERROR*03*";
                            return false;
                    }
                    return true; // with_Out


                case AngularMode.Gradians:
                    // 90 degrees gives 100 grads.
                    double gradDegVal = baseValue * 10.0 /*grad*/ / 9.0 /*degrees*/;
                    switch (dimzin)
                    {
                        case AngularSuppressZero.Default:
                        case AngularSuppressZero.DisplayAll:
                            outValue = string.Format(g_Culture, "{0:F" + precision.ToString(g_Culture) + "}g", gradDegVal);
                            break;
                        case AngularSuppressZero.SuppLead:
                            outValue = string.Format(g_Culture, "{0:F" + precision.ToString(g_Culture) + "}g", gradDegVal);
                            break;
                        case AngularSuppressZero.SuppTrail:
                            outValue = MeasureItemDB.McCutTrailingZeroes(gradDegVal, precision);
                            outValue = outValue + "g";
                            break;
                        case AngularSuppressZero.SuppLeadAndTrail:
                            outValue = MeasureItemDB.McCutLeadingAndTrailingZeroes(gradDegVal, precision);
                            outValue = outValue + "g";
                            break;
                        default:
                            outValue = "*ERROR*04*";
                            return false;
                    }

                    return true; // with_Out

                case AngularMode.Surveyors:
                    // Surveyor output needs the angle in [0, 360) whatever the wrapping above did,
                    // because the quadrant tests below assume that range.
                    while (baseValue < 0.0)
                        baseValue += 360.0;

                    while (baseValue >= 360.0)
                        baseValue -= 360.0;

                    string ps;
                    string pe;

                    // The bearing is measured from north or south toward east or west. 30 gives N
                    // 60 E, 120 gives N 30 W, 200 gives S 70 W, and 300 gives S 30 E.
                    if (baseValue >= 270.0)
                    {
                        baseValue = baseValue - 270.0;
                        ps = "S"; pe = "E";
                    }
                    else if (baseValue >= 180.0)
                    {
                        baseValue = 270.0 - baseValue;
                        ps = "S"; pe = "W";
                    }
                    else if (baseValue >= 90.0)
                    {
                        baseValue = baseValue - 90.0;
                        ps = "N"; pe = "W";
                    }
                    else
                    {
                        baseValue = 90.0 - baseValue;
                        ps = "N"; pe = "E";
                    }

                    deg = Math.Floor(baseValue);
                    frac = baseValue - deg;
                    min = Math.Floor (frac * 60.0);
                    sec = ((frac*60.0) - min) * 60.0;
                    // Spaces go between the N/S letter, the angle and the E/W letter only when the
                    // display format equals the enum's zero value.
                    string appendSpace = (displayFormat == default(DisplayFormat)) ? " " : "";
                    switch (precision)
                    {
                        case WHOLEDEGREE:
                            outValue = ps + appendSpace + deg.ToString(g_Culture) + appendSpace + pe;
                            break;
                        case WHOLEMIN:
                        case ONEMINDISPL:
                            outValue = ps + appendSpace + deg.ToString(g_Culture) + "d" + min.ToString("F0", g_Culture) + "'" + appendSpace + pe;
                            break;
                        case WHOLESEC:
                            outValue = ps + appendSpace + deg.ToString(g_Culture) + "d" + min.ToString("F0", g_Culture) + "'" + sec.ToString("F0", g_Culture) + "\"" + appendSpace + pe;
                            break;
                        case TENTH_SEC:
                        case HUND_SEC:
                        case THOU_SEC:
                        case TENT_TH_SEC:
                        case HUND_TH_SEC:
                            outValue = ps + appendSpace + deg.ToString(g_Culture) + "d" + min.ToString("F0", g_Culture) + "'" + sec.ToString("F" + (precision - 4).ToString(g_Culture), g_Culture);
                            // Trailing zeroes are cut before the last quote mark, which is kept
                            if (dimzin == AngularSuppressZero.SuppTrail ||
                                dimzin == AngularSuppressZero.SuppLeadAndTrail)
                                outValue = outValue.TrimEnd("0".ToCharArray());
                            outValue = outValue + "\"";
                            outValue = outValue + appendSpace;
                            outValue = outValue + pe;
                            break;
                        default:
                            outValue = "*ERROR*05*";
                            return false;
                    }
                    return true;

                default:
                    break;
            }

            outValue = "*ERROR*NOT_IMPLEMENTED*";
            return false;
        }
        

       /// <summary>
        /// Converts distances from double to string using specified units
        /// </summary>
        /// <param name="srcValue">in Input units</param>
        /// <param name="outValue">Output string</param>
        /// <param name="inputUnit">Input unit  // McMeasureUnitName.Default</param>
        /// <param name="outputUnit">
        /// Output units (Inches, Feet, Millimeters, Centimeters, Meters, Kilometers, Miles)
        /// Only inches, feet and millimeters applicable in case of Engineering linear unit mode<param>
        /// <param name="mode">
        /// Linear mode <see cref="McLinearMode"/>
        /// </param>
        /// <param name="precision">Decimal precision of output string</param> 
        /// <param name="dimzin">Zero display suppression</param>
        /// <param name="displayFormat">Display format (<see cref="McMeasureDisplayFormat"/>)</param>
        /// <returns>True if success else False</returns>
        public static bool Lin2Str(double srcValue,
                                out string outValue,
                                Name inputUnit = Name.Default,
                                Name outputUnit = Name.Default,
                                LinearMode mode = LinearMode.Default,
                                int precision = -1,
                                LinearSuppressZero dimzin = LinearSuppressZero.Default,
                                DisplayFormat displayFormat = DisplayFormat.Default)
        {
            outValue = "";
            // Size-class names resolve to concrete units before defaults are applied. The document
            // default itself is not passed through Simplify.
            outputUnit = Simplify(outputUnit);

            // use default values if default is specified
            if (g_defaultsGetter != null)
            {
                if (inputUnit == Name.Default)
                    inputUnit = g_defaultsGetter.LinearUnitName;
                if (outputUnit == Name.Default)
                    outputUnit = g_defaultsGetter.LinearUnitName;
                if (mode == LinearMode.Default)
                    mode = g_defaultsGetter.LinearMode;
                if (precision == -1)
                    precision = g_defaultsGetter.LinearPrecision;
                if (dimzin == LinearSuppressZero.Default)
                    dimzin = g_defaultsGetter.LinearSuppressZero;
            }

            if (mode == LinearMode.Default ||
                precision == -1 ||
                dimzin == LinearSuppressZero.Default ||
                inputUnit == Name.Default ||
                outputUnit == Name.Default)
            {
                // We have Default value somewhere and we must have issued a warning already
                return false;
            }
            
            // Engineering and architectural output are always feet and inches, whatever output
            // unit was requested.
            if (mode == LinearMode.Engineering ||
                mode == LinearMode.Architectural)
            {
                // Force feet for all architectural and engineering
                outputUnit = Name.Feet;

                // Now - we should deal with the situation, when input unit is base atom
                if (inputUnit == Name.None)
                    inputUnit = g_defaultsGetter.LinearUnitName;
            }
            else if (outputUnit == Name.None)
            {
                // An output unit of None means the value is shown in its input unit without
                // conversion.
                outputUnit = inputUnit;
            }

            MeasureItemDB db = MeasureItemDB.Get();
            MeasureItem inputMeasureUnit = db.GetItem(MeasureCategory.Linear, inputUnit);
            MeasureItem outputMeasureUnit = db.GetItem(MeasureCategory.Linear, outputUnit);
            if (inputMeasureUnit == null || outputMeasureUnit == null)
            {
                // The *srcValue* is in the internal programming language units - MM
                // So we have conversion anyway
                return false;
            }

            #region Parse engineering and architectural
            // This converts through the common base. An input multiplier of 25.4 and an output
            // multiplier of 304.8 turn 24 into 2 feet.
            double value = srcValue * inputMeasureUnit.Multiplier / outputMeasureUnit.Multiplier;
            double  foot = 0.0,
                    inch = 0.0;
            if (outputUnit == Name.Feet)
            {
                // Half a unit of the digit past the display precision, in feet. With precision 2
                // it is 5 / 10^4 = 0.0005. It makes values just under a whole foot floor to that
                // foot, so 4.99998 gives foot 5 and does not show as 4 feet and almost 12 inches.
                double epsilonFeet = 5.0 / Math.Pow (10, precision + 2);
                if (value >= 0.0)
                {
                    foot = Math.Floor (value + epsilonFeet);
                    inch = (value - foot) * 12.0;
                }
                else
                {
                    // Negative lengths round toward zero, and the inch part is multiplied by -12
                    // so it comes out as a positive magnitude. For -2.5 feet, foot is -2 and inch
                    // is (-2.5 + 2) * -12 = 6.
                    foot = Math.Ceiling (value - epsilonFeet);
                    inch = (value - foot) * (-12.0);
                }
            }
            #endregion

            switch (mode)
            {
                case LinearMode.Scientific:
                    // The "e9" format yields nine mantissa decimals and a three-digit exponent
                    // with a sign, for example 1234.5 gives "1.234500000e+003". The checks below
                    // accept only that shape with a first exponent digit of 0, so the exponent
                    // must stay below 100. They keep the last two digits, and the result is
                    // "…E+03".
                    outValue = value.ToString("e9", g_Culture);
                    List<string> strs = outValue.Split ("e".ToCharArray()).ToList();
                    if (strs.Count != 2)
                        return false;

                    double mantissa = MeasureItemDB.ToDoubleEx (strs[0]);
                    if (strs[1].Length != 4 ||
                        strs[1][1] != '0')
                        return false;
                    string sgn = (strs[1][0]).ToString(g_Culture);
                    if (sgn != "+" && sgn != "-")
                        return false;
                    string exponent = strs[1].Substring(2);

                    switch (dimzin)
                    {
                        case LinearSuppressZero.SuppLead:
                            outValue = MeasureItemDB.McCutLeadingZeroes(mantissa, precision);
                            break;
                        case LinearSuppressZero.SuppTrail:
                            outValue = MeasureItemDB.McCutTrailingZeroes(mantissa, precision);
                            break;
                        case LinearSuppressZero.SuppLeadAndTrail:
                            outValue = MeasureItemDB.McCutLeadingAndTrailingZeroes(mantissa, precision);
                            break;
                        default:
                             // 11001200 vs 1.1001200E+7
                            if (precision < ScientificModePrecision)
                                outValue = string.Format (g_Culture, "{0:F" + precision.ToString (g_Culture) + "}", mantissa);
                            else
                                outValue = strs[0];
                            break;
                    }

                    outValue = outValue + "E";
                    outValue = outValue + sgn;
                    outValue = outValue + exponent;

                    return true; // with_Out

                case LinearMode.Decimal:
                    switch (dimzin)
                    {
                        case LinearSuppressZero.SuppLead:
                            outValue = MeasureItemDB.McCutLeadingZeroes(value, precision);
                            break;
                        case LinearSuppressZero.SuppTrail:
                            outValue = MeasureItemDB.McCutTrailingZeroes(value, precision);
                            break;
                        case LinearSuppressZero.SuppLeadAndTrail:
                            outValue = MeasureItemDB.McCutLeadingAndTrailingZeroes(value, precision);
                            break;
                        default:
                            outValue = value.ToString("F" + precision.ToString(g_Culture), g_Culture);
                            break;
                    }

                    return true; // with_Out


                case LinearMode.Engineering:
                    /* Allowed:    -       -       type0   .5
                       *            4'      -       type1   4'
                       *            -       10"     type2   10"
                       *            4'      10"     type3   4'-10"
                       */
                    outValue = "";
                    bool inches = false;
                    switch (dimzin)
                    {
                        case LinearSuppressZero.SuppFeetSuppInch:
                        case LinearSuppressZero.SuppFeetInclInch:
                        case LinearSuppressZero.SuppLead:
                        case LinearSuppressZero.SuppTrail:
                        case LinearSuppressZero.SuppLeadAndTrail:
                            // Under the suppression modes listed here, a zero foot part is left
                            // out entirely.
                            if (foot != 0)
                                outValue = outValue + foot.ToString(g_Culture) + "'";
                            break;
                        default:
                            outValue = outValue + foot.ToString(g_Culture) + "'";
                            break;
                    }
                    string str = MeasureItemDB.McCutTrailingZeroes(inch, precision);
                    switch (dimzin)
                    {
                        case LinearSuppressZero.SuppFeetSuppInch:
                        case LinearSuppressZero.InclFeetSuppInch:
                        case LinearSuppressZero.SuppLead:
                        case LinearSuppressZero.SuppTrail:
                        case LinearSuppressZero.SuppLeadAndTrail:
                            // Under these modes, a zero inch part is dropped, so 4 feet 0 inches
                            // shows as 4'.
                            if (str != "0")
                            {
                                if (outValue.Length > 0)
                                    outValue = outValue + "-";
                                outValue = outValue + str;
                                inches = true;
                            }
                            break;
                        default:
                            if (outValue.Length > 0)
                                outValue = outValue + "-";
                            outValue = outValue + str;
                            inches = true;
                            break;
                    }
                    if (inches)
                        outValue = outValue + "\"";
                    // When everything was suppressed, a bare zero inch mark is still shown.
                    if (outValue == "")
                        outValue = "0\"";

                    return true; // with_Out

                case LinearMode.Fractional:
                    int intpart;
                    int fraction_num;
                    int fraction_div;
                    MeasureItemDB.ToPowerOfTwo(precision, value,
                                 out intpart, out fraction_num, out fraction_div);

                    // A zero numerator means the value was a whole number at the given
                    // power-of-two precision, so only the integer part is written.
                    if (fraction_num > 0)
                        outValue = intpart.ToString(g_Culture) + " " + fraction_num.ToString(g_Culture) + "/" + fraction_div.ToString(g_Culture);
                    else
                        outValue = intpart.ToString(g_Culture);

                    return true; // with_Out

                case LinearMode.Architectural:
                    int  archIntPart;
                    int  archFrNum;
                    int  archFrDiv;
                    MeasureItemDB.ToPowerOfTwo(precision, inch,
                                 out archIntPart, out archFrNum, out archFrDiv);

                    outValue = "";
                    string tmp = "";
                    bool dofoot = false;
                    bool doinch = false;

                    switch (dimzin)
                    {
                        case LinearSuppressZero.SuppFeetSuppInch:
                        case LinearSuppressZero.SuppFeetInclInch:
                        case LinearSuppressZero.SuppLead:
                        case LinearSuppressZero.SuppTrail:
                        case LinearSuppressZero.SuppLeadAndTrail:
                            if (foot != 0)
                            {
                                tmp = foot.ToString(g_Culture) + "'";
                                outValue = outValue + tmp;
                                dofoot = true;
                            }
                            break;
                        default:
                            tmp = foot.ToString(g_Culture) + "'";
                            outValue = outValue + tmp;
                            dofoot = true;
                            break;
                    }
                    switch (dimzin)
                    {
                        case LinearSuppressZero.SuppFeetSuppInch:
                        case LinearSuppressZero.InclFeetSuppInch:
                        case LinearSuppressZero.SuppLead:
                        case LinearSuppressZero.SuppTrail:
                        case LinearSuppressZero.SuppLeadAndTrail:
                            // Whole inches show when non-zero. Under SuppTrail they also show when
                            // a foot part and a fraction exist, which keeps the form 4'-0 1/2".
                            if ((dimzin == LinearSuppressZero.SuppTrail && dofoot && archFrNum != 0)
                                || archIntPart != 0)
                            { 
                                if (outValue.Length > 0)
                                    outValue = outValue + "-";
                                tmp = archIntPart.ToString(g_Culture);
                                outValue = outValue + tmp;
                                doinch = true;

                            }
                            break;
                        default:
                            if (outValue.Length > 0)
                                outValue = outValue + "-";
                            tmp = archIntPart.ToString(g_Culture);
                            outValue = outValue + tmp;
                            doinch = true;
                            break;
                    }
                    // The fraction follows whole inches after a space, or a foot part after a
                    // dash, as in 4'-6 1/2".
                    if (archFrNum > 0)
                    {
                        if (outValue.Length > 0)
                        {
                            if (doinch)
                                outValue = outValue + " ";
                            else
                                outValue = outValue + "-";
                        }
                        tmp = archFrNum.ToString(g_Culture) + "/" + archFrDiv.ToString(g_Culture);
                        outValue = outValue + tmp;
                        doinch = true;
                    }
                    if (doinch)
                        outValue = outValue + "\"";
                    if (outValue == "")
                        outValue = "0\"";

                    return true;

                default:
                    break;
            }
            outValue = "*ERROR*NOT_IMPLEMENTED*";
            return false;

        }

        /// <summary>
        /// Converts areas from double to string using specified units
        /// </summary>
        /// <param name="srcValue">in Input units</param>
        /// <param name="outValue">Output string</param>
        /// <param name="inputUnit">Input unit  // McMeasureUnitName.Default</param>
        /// <param name="outputUnit">
        /// Output units (Inches, Feet, Millimeters, Centimeters, Meters, Kilometers, Miles)
        /// Only inches, feet and millimeters applicable in case of Architectural and Engineering linear unit mode<param>
        /// <param name="mode">
        /// Linear mode <see cref="McLinearMode"/>
        /// </param>
        /// <param name="precision">Decimal precision of output string</param> 
        /// <param name="dimzin">Zero display suppression</param>
        /// <param name="displayFormat">Display format (<see cref="McMeasureDisplayFormat"/>)</param>
        /// <returns>True if success else False</returns>
        public static bool Area2Str(double srcValue,
                                    out string outValue,
                                    Name inputUnit,
                                    Name outputUnit,
                                    LinearMode mode,
                                    int precision,
                                    LinearSuppressZero dimzin,
                                    DisplayFormat displayFormat)
        {
            outValue = "";
            outValue = "*ERROR*NOT*CONVERTED*";

            outputUnit = Simplify(outputUnit);
            if (g_defaultsGetter != null)
            {
                if (inputUnit == Name.Default)
                    inputUnit = g_defaultsGetter.LinearUnitName;
                if (outputUnit == Name.Default)
                    outputUnit = g_defaultsGetter.LinearUnitName;
                if (mode == LinearMode.Default)
                    mode = g_defaultsGetter.LinearMode;
                if (precision == -1)
                    precision = g_defaultsGetter.LinearPrecision;
                if (dimzin == LinearSuppressZero.Default)
                    dimzin = g_defaultsGetter.LinearSuppressZero;
            }
            if (mode == LinearMode.Default ||
                precision == -1 ||
                dimzin == LinearSuppressZero.Default ||
                inputUnit == Name.Default ||
                outputUnit == Name.Default)
            {
                // We have Default value somewhere and we must have issued a warning already
                return false;
            }

            MeasureItemDB db = MeasureItemDB.Get();
            MeasureItem inputMeasureUnit = db.GetItem(MeasureCategory.Areal, inputUnit);
            MeasureItem outputMeasureUnit = db.GetItem(MeasureCategory.Areal, outputUnit);
            if (inputMeasureUnit == null || outputMeasureUnit == null)
            {
                // The *srcValue* is in the internal programming language units - MM
                // So we have conversion anyway
                return false;
            }

            #region Parse engineering and architectural
            double value = srcValue * inputMeasureUnit.Multiplier / outputMeasureUnit.Multiplier;
            double  foot = 0.0;
            if (outputUnit == Name.Feet)
            {
                if (value >= 0.0)
                {
                    foot = Math.Floor (value);
                }
                else
                {
                    foot = Math.Ceiling (value);
                }
            }            
            #endregion

            switch (mode)
            {
                case LinearMode.Scientific:
                    outValue = value.ToString ("e9", g_Culture);
                    string[] strs = outValue.Split ("e".ToCharArray ());
                    if (strs.Length != 2)
                        return false;

                    double mantissa = MeasureItemDB.ToDoubleEx (strs[0]);
                    if (strs[1].Length != 4 ||
                        strs[1][1] != '0')
                        return false;
                    string sgn = (strs[1][0]).ToString(g_Culture);
                    if (sgn != "+" && sgn != "-")
                        return false;
                    string exponent = strs[1].Substring(2);

                    switch (dimzin)
                    {
                        case LinearSuppressZero.SuppLead:
                            outValue = MeasureItemDB.McCutLeadingZeroes (mantissa, precision);
                            break;
                        case LinearSuppressZero.SuppTrail:
                            outValue = MeasureItemDB.McCutTrailingZeroes (mantissa, precision);
                            break;
                        case LinearSuppressZero.SuppLeadAndTrail:
                            outValue = MeasureItemDB.McCutLeadingAndTrailingZeroes (mantissa, precision);
                            break;
                        default:
                            outValue = strs[0];
                            break;
                    }

                    outValue = outValue + "E";
                    outValue = outValue + sgn;
                    outValue = outValue + exponent;

                    return true; // with_Out

                case LinearMode.Fractional:
                    int intpart;
                    int fraction_num;
                    int fraction_div;
                    MeasureItemDB.ToPowerOfTwo (precision, value,
                                  out intpart, out fraction_num, out fraction_div);

                    if (fraction_num > 0)
                        outValue = intpart.ToString(g_Culture) + " " + fraction_num.ToString (g_Culture) + "/" + fraction_div.ToString (g_Culture);
                    else
                        outValue = intpart.ToString(g_Culture);

                    return true; // with_Out

                default:
                    switch (dimzin)
                    {
                        case LinearSuppressZero.SuppLead:
                            outValue = MeasureItemDB.McCutLeadingZeroes (value, precision);
                            break;
                        case LinearSuppressZero.SuppTrail:
                            outValue = MeasureItemDB.McCutTrailingZeroes (value, precision);
                            break;
                        case LinearSuppressZero.SuppLeadAndTrail:
                            outValue = MeasureItemDB.McCutLeadingAndTrailingZeroes (value, precision);
                            break;
                        default:
                            outValue = value.ToString ("F" + precision.ToString (g_Culture), g_Culture);
                            break;
                    }
                    return true; // with_Out

            }
        }

        /// <summary>
        /// Converts volumes from double to string using specified units
        /// </summary>
        /// <param name="srcValue">in Input units</param>
        /// <param name="outValue">Output string</param>
        /// <param name="inputUnit">Input unit  // McMeasureUnitName.Default</param>
        /// <param name="outputUnit">
        /// Output units (Inches, Feet, Millimeters, Centimeters, Meters, Kilometers, Miles)
        /// Only inches, feet and millimeters applicable in case of Architectural and Engineering linear unit mode<param>
        /// <param name="mode">
        /// Linear mode <see cref="McLinearMode"/>
        /// </param>
        /// <param name="precision">Decimal precision of output string</param> 
        /// <param name="dimzin">Zero display suppression</param>
        /// <param name="displayFormat">Display format (<see cref="McMeasureDisplayFormat"/>)</param>
        /// <returns>True if success else False</returns>
        public static bool Volume2Str(double srcValue,
                                        out string outValue,
                                        Name inputUnit,
                                        Name outputUnit,
                                        LinearMode mode,
                                        int precision,
                                        LinearSuppressZero dimzin,
                                        DisplayFormat displayFormat)
        {
            outValue = "";
            outValue = "*ERROR*NOT*CONVERTED*";

            outputUnit = Simplify(outputUnit);

            // use default values if default is specified
            if (g_defaultsGetter != null)
            {
                if (inputUnit == Name.Default)
                    inputUnit = g_defaultsGetter.LinearUnitName;
                if (outputUnit == Name.Default)
                    outputUnit = g_defaultsGetter.LinearUnitName;
                if (mode == LinearMode.Default)
                    mode = g_defaultsGetter.LinearMode;
                if (precision == -1)
                    precision = g_defaultsGetter.LinearPrecision;
                if (dimzin == LinearSuppressZero.Default)
                    dimzin = g_defaultsGetter.LinearSuppressZero;
            }

            if (mode == LinearMode.Default ||
                precision == -1 ||
                dimzin == LinearSuppressZero.Default ||
                inputUnit == Name.Default ||
                outputUnit == Name.Default)
            {
                // We have Default value somewhere and we must have issued a warning already
                return false;
            }

            MeasureItemDB db = MeasureItemDB.Get();
            MeasureItem inputMeasureUnit = db.GetItem(MeasureCategory.Volumetric, inputUnit);
            MeasureItem outputMeasureUnit = db.GetItem(MeasureCategory.Volumetric, outputUnit);
            if (inputMeasureUnit == null || outputMeasureUnit == null)
            {
                // The *srcValue* is in the internal programming language units - MM
                // So we have conversion anyway
                return false;
            }

            #region Parse engineering and architectural
            double value = srcValue * inputMeasureUnit.Multiplier / outputMeasureUnit.Multiplier;
            double  foot = 0.0;
            if (outputUnit == Name.Feet)
            {
                if (value >= 0.0)
                {
                    foot = Math.Floor (value);
                }
                else
                {
                    foot = Math.Ceiling (value);
                }
            }
            #endregion

            switch (mode)
            {
                case LinearMode.Scientific:
                    outValue = value.ToString ("e9", g_Culture);
                    string[] strs = outValue.Split ("e".ToCharArray ());
                    if (strs.Length != 2)
                        return false;

                    double mantissa = MeasureItemDB.ToDoubleEx (strs[0]);
                    if (strs[1].Length != 4 ||
                        strs[1][1] != '0')
                        return false;
                    string sgn = (strs[1][0]).ToString(g_Culture);
                    if (sgn != "+" && sgn != "-")
                        return false;
                    string exponent = strs[1].Substring(2);

                    switch (dimzin)
                    {
                        case LinearSuppressZero.SuppLead:
                            outValue = MeasureItemDB.McCutLeadingZeroes (mantissa, precision);
                            break;
                        case LinearSuppressZero.SuppTrail:
                            outValue = MeasureItemDB.McCutTrailingZeroes (mantissa, precision);
                            break;
                        case LinearSuppressZero.SuppLeadAndTrail:
                            outValue = MeasureItemDB.McCutLeadingAndTrailingZeroes (mantissa, precision);
                            break;
                        default:
                            outValue = strs[0];
                            break;
                    }

                    outValue = outValue + "E";
                    outValue = outValue + sgn;
                    outValue = outValue + exponent;

                    return true; // with_Out

                case LinearMode.Fractional:
                    int intpart;
                    int fraction_num;
                    int fraction_div;
                    MeasureItemDB.ToPowerOfTwo(precision, value,
                                 out intpart, out fraction_num, out fraction_div);

                    if (fraction_num > 0)
                        outValue = intpart.ToString(g_Culture) + " " + fraction_num.ToString(g_Culture) + "/" + fraction_div.ToString(g_Culture);
                    else
                        outValue = intpart.ToString(g_Culture);

                    return true; // with_Out

                default:
                    switch (dimzin)
                    {
                        case LinearSuppressZero.SuppLead:
                            outValue = MeasureItemDB.McCutLeadingZeroes (value, precision);
                            break;
                        case LinearSuppressZero.SuppTrail:
                            outValue = MeasureItemDB.McCutTrailingZeroes (value, precision);
                            break;
                        case LinearSuppressZero.SuppLeadAndTrail:
                            outValue = MeasureItemDB.McCutLeadingAndTrailingZeroes (value, precision);
                            break;
                        default:
                            outValue = value.ToString ("F" + precision.ToString(g_Culture), g_Culture);
                            break;
                    }

                    return true; 
            }
        }
        #endregion
        #region UnitUtils formatted input (dimensions) APIs

        /// <summary>
        /// Converts angle from string to double using specified units
        /// </summary>
        /// <param name="srcValue">Input string</param>
        /// <param name="outValue">In degrees</param>
        /// <param name="unit">
        /// <see cref="McAngularMode"/>
        /// </param>
        /// <param name="defUnit">
        /// If no unit is specified, use default
        /// <see cref="McAngularMode"/>
        /// </param>
        /// <param name="baseAngle">
        /// Zero angle direction - it will be rotated using this value
        /// </param>
        /// <param name="direction">
        /// Counting direction
        /// </param>
        /// <returns></returns>
        public static bool Str2Ang(string srcValue,
                                   out double outValue,
                                   double baseAngle,
                                   int direction,
                                   Name unit,
                                   Name defUnit)
        {
            if (g_defaultsGetter != null)
            {
                if (direction == -1)
                    direction = g_defaultsGetter.AngleDirection;
                if (unit == Name.Default)
                    unit = g_defaultsGetter.AngularUnitName;
                if (defUnit == Name.Default)
                    defUnit = g_defaultsGetter.AngularUnitName;
                if (DocumentDefaults.isDefaultBaseAngle(baseAngle))
                    baseAngle = g_defaultsGetter.BaseAngle;
            }

            outValue = 0;

            if (direction == -1 ||
                unit == Name.Default ||
                defUnit == Name.Default ||
                DocumentDefaults.isDefaultBaseAngle(baseAngle))
            {
                // We have Default value somewhere and we must have issued a warning already
                return false;
            }

            bool toRet = MeasureItemDB.McStr2Data(MeasureCategory.Angular, srcValue, out outValue, unit, defUnit);
            if (!toRet)
                return toRet;

            // This mirrors Ang2Str. The parsed angle is negated for clockwise counting and then
            // offset by the base angle.
            outValue = outValue * ((direction == 1) ? -1.0 : 1.0);
            outValue = baseAngle + outValue;

            return toRet;
        }
        

       /// <summary>
        /// Converts distances from string to double using specified units
        /// </summary>
        /// <param name="srcValue">Input string, must not be Default</param>
        /// <param name="outValue">In MM</param>
        /// <param name="unit">Input units (Auto, Inches, Feet, Millimeters, Centimeters, Meters, Kilometers, Miles), could not be Default</param>
        /// <param name="defUnit">Default input units (what if no dimension is specified) (by default == unit)</param>
        public static bool Str2Lin(string srcValue, out double outValue, Name unit = Name.Default, Name defUnit = Name.None)
        {
            defUnit = Simplify(defUnit);

            // use default values if default is specified
            if (g_defaultsGetter != null)
            {
                if (unit == Name.Default)
                    unit = g_defaultsGetter.LinearUnitName;
                if (defUnit == Name.Default)
                    defUnit = g_defaultsGetter.LinearUnitName;
            }

            // When no separate default unit is given, unitless input is read in the main unit.
            if (defUnit == Name.None)
                defUnit = unit;

            return MeasureItemDB.McStr2Data(MeasureCategory.Linear, srcValue, out outValue, unit, defUnit);
        }

        /// <summary>
        /// Converts areas from string to double using specified units
        /// </summary>
        /// <param name="srcValue">Input string, must not be Default</param>
        /// <param name="outValue">In MM</param>
        /// <param name="unit">
        /// Input units (Auto, Inches, Feet, Millimeters,
        /// Centimeters, Meters, Kilometers, Miles), could be Default
        /// </param>
        /// <param name="defUnit">
        /// Default input units (what if no dimension is specified)
        /// (by default == unit)
        /// </param>
        public static bool Str2Area(string srcValue, out double outValue, Name unit, Name defUnit)
        {
            defUnit = Simplify(defUnit);

            // use default values if default is specified
            if (g_defaultsGetter != null)
            {
                if (unit == Name.Default)
                    unit = g_defaultsGetter.LinearUnitName;
                if (defUnit == Name.Default)
                    defUnit = g_defaultsGetter.LinearUnitName;
            }

            return MeasureItemDB.McStr2Data(MeasureCategory.Areal, srcValue, out outValue, unit, defUnit);
        }

        /// <summary>
        /// Converts volumes from string to double using specified units
        /// </summary>
        /// <param name="srcValue">Input string, must not be Default</param>
        /// <param name="outValue">in MM</param>
        /// <param name="unit">Input units (Auto, Inches, Feet, Millimeters, Centimeters, Meters, Kilometers, Miles), could not be Default</param>
        /// <param name="defUnit">Default input units (what if no dimension is specified) (by default == unit)</param>
        public static bool Str2Volume(string srcValue, out double outValue, Name unit, Name defUnit)
        {
            defUnit = Simplify(defUnit);

            // use default values if default is specified
            if (g_defaultsGetter != null)
            {

                if (unit == Name.Default)
                    unit = g_defaultsGetter.LinearUnitName;
                if (defUnit == Name.Default)
                    defUnit = g_defaultsGetter.LinearUnitName;
            }

            return MeasureItemDB.McStr2Data(MeasureCategory.Volumetric, srcValue, out outValue, unit, defUnit);
        }
        #endregion

        #region Support of platform - maintained measure units
        public static bool GetDefaultMeasureUnitName(MeasureCategory category, Name unit, out string unitName)
        {
            if (g_defaultsGetter != null)
            {
                if (unit == Name.Default)
                    unit = g_defaultsGetter.getUnitName(category);
            }

            MeasureItemDB db = MeasureItemDB.Get();
            // This always reports success. An unknown unit shows only in the returned string.
            unitName = db.GetDefaultMatchString(category, unit);
            return true;
        }

        /// <summary>
        /// Search by name.
        /// </summary>
        public static bool FindMeasureUnitByDefaultName(string unitName, out MeasureCategory category, out Name unit)
        {
            MeasureItemDB db = MeasureItemDB.Get();
            return db.GetIdForDefaultMatchString(unitName, out category, out unit);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Base-angle offsets smaller than this are treated as zero when deciding whether to wrap.
        /// </summary>
        private const double MARGIN = 0.001;
        private const int ScientificModePrecision = 9;

        /// <summary>
        /// These are angular precision codes. Values from 4 up give precision minus 4 decimals on
        /// the seconds.
        /// </summary>
        private const int WHOLEDEGREE = 0;
        private const int WHOLEMIN = 1;
        private const int ONEMINDISPL = 2;
        private const int WHOLESEC = 3;
        private const int TENTH_SEC = 4;
        private const int HUND_SEC = 5;
        private const int THOU_SEC = 6;
        private const int TENT_TH_SEC = 7;
        private const int HUND_TH_SEC = 8;

        /// <summary>
        /// This maps the small, middle and large linear size classes to the concrete units
        /// configured in the unit database. Any other name passes through unchanged.
        /// </summary>
        private static Name Simplify (Name unit)
        {
            switch (unit)
            {
                case Name.LinearSmall:
                    return MeasureItemDB.Get().LinearSmall;
                case Name.LinearMiddle:
                    return MeasureItemDB.Get().LinearMiddle;
                case Name.LinearLarge:
                    return MeasureItemDB.Get().LinearLarge;
                default:
                    return unit;
            }
        }
        #endregion
    }
}
