/*
 * These tests check that UnitUtils formats and parses lengths, angles, areas and volumes using a
 * unit table read from XML. The static constructor writes that XML to a temp file, sets the
 * invariant culture so that every expected string uses '.' as its decimal point, and calls Init
 * once before any test. In the table, linear multipliers are in metres and angle multipliers in
 * degrees. For example, 'r' is 57.2957... degrees, and 'g' is 0.9 degrees.
 */
using System;
using System.Globalization;
using System.IO;
using Pelvira.Units;
using Xunit;

namespace Core.Tests
{
	public class UnitsTests
	{
		/// <summary>
		/// Small, Middle and Large name the ids of mm, cm and m. Feet has two entries with id 6:
		/// the "'" entry is meant for headers, and "ft" is meant for controls.
		/// </summary>
		private const string Config = @"<definitions><measureitemgroups>
  <measureitemgroup category='linear' Small='2' Middle='3' Large='4'>
    <measureitem matchstring='mm' id='2' multiplier='0.001'/><measureitem matchstring='cm' id='3' multiplier='0.01'/>
    <measureitem matchstring='m' id='4' multiplier='1'/><measureitem matchstring='in' id='5' multiplier='0.0254'/>
    <measureitem matchstring=""'"" id='6' multiplier='0.3048' useforcontrols='0' useforheaders='1'/><measureitem matchstring='ft' id='6' multiplier='0.3048'/>
  </measureitemgroup>
  <measureitemgroup category='angle'>
    <measureitem matchstring='°' id='7' multiplier='1'/><measureitem matchstring='d' id='7' multiplier='1' useforcontrols='0'/>
    <measureitem matchstring='g' id='9' multiplier='0.9'/><measureitem matchstring='r' id='8' multiplier='57.29577951308232'/>
    <measureitem matchstring=""'"" id='10' multiplier='0.016666666666666666'/><measureitem matchstring='&quot;' id='11' multiplier='0.0002777777777777778'/>
  </measureitemgroup>
  <measureitemgroup category='area'><measureitem matchstring='m²' id='4' multiplier='1'/><measureitem matchstring='mm²' id='2' multiplier='0.000001'/></measureitemgroup>
  <measureitemgroup category='volume'><measureitem matchstring='m³' id='4' multiplier='1'/><measureitem matchstring='cm³' id='3' multiplier='0.000001'/></measureitemgroup>
</measureitemgroups></definitions>";

		static UnitsTests()
		{
			string path = Path.Combine(Path.GetTempPath(), "units-config-test.xml");
			File.WriteAllText(path, Config);
			UnitUtils.SetCulture(CultureInfo.InvariantCulture);
			UnitUtils.Init(path);
		}

		/// <summary>
		/// The value is always given in millimetres with spaced display. The helper asserts that
		/// formatting succeeded and returns the text.
		/// </summary>
		private static string Lin(double mm, Name output, LinearMode mode, int precision, LinearSuppressZero zeros)
		{
			string text;
			Assert.True(UnitUtils.Lin2Str(mm, out text, Name.Millimeters, output, mode, precision, zeros, DisplayFormat.UsingSpaces));
			return text;
		}

		[Fact]
		public void LengthsAreFormattedInEachModeAndParsedBack()
		{
			// 1234.5678 mm is 1.2345678 m, which rounds to "1.235" at 3 places.
			Assert.Equal("1.235", Lin(1234.5678, Name.Meters, LinearMode.Decimal, 3, LinearSuppressZero.NoSuppress));
			Assert.Equal("1234.57", Lin(1234.5678, Name.Millimeters, LinearMode.Decimal, 2, LinearSuppressZero.SuppTrail));
			Assert.Equal("1.235E+03", Lin(1234.5678, Name.Millimeters, LinearMode.Scientific, 3, LinearSuppressZero.NoSuppress));
			// 762 mm is 30 in, which is 2 ft 6 in.
			Assert.Equal("2'-6\"", Lin(762, Name.Feet, LinearMode.Engineering, 2, LinearSuppressZero.NoSuppress));
			Assert.Equal("2'-6\"", Lin(762, Name.Feet, LinearMode.Architectural, 2, LinearSuppressZero.NoSuppress));
			Assert.Equal("30", Lin(762, Name.Inches, LinearMode.Fractional, 3, LinearSuppressZero.NoSuppress));
			// LinearLarge gives the same "1.235" as metres, because Large='4' is the id of m.
			Assert.Equal("1.235", Lin(1234.5678, Name.LinearLarge, LinearMode.Decimal, 3, LinearSuppressZero.NoSuppress));

			double mm;
			// 2 × 0.3048 m is 0.6096 m, which is 609.6 mm.
			Assert.True(UnitUtils.Str2Lin("2 ft", out mm, Name.Millimeters, Name.Millimeters));
			Assert.Equal(609.6, mm, 6);
			// Both parts are summed: 1 m plus 0.2 m is 1200 mm.
			Assert.True(UnitUtils.Str2Lin("1m 20cm", out mm, Name.Millimeters, Name.Millimeters));
			Assert.Equal(1200, mm, 6);
			// A bare number is taken in the last unit given, centimetres, so 12 cm becomes 120 mm.
			Assert.True(UnitUtils.Str2Lin("12", out mm, Name.Millimeters, Name.Centimeters));
			Assert.Equal(120, mm, 6);
			Assert.False(UnitUtils.Str2Lin("abc", out mm, Name.Millimeters, Name.Millimeters));
		}

		[Theory]
		[InlineData(AngularMode.DecimalDegrees, "30.0573")]
		[InlineData(AngularMode.DegMinSec, "30d3.00'26\"")]
		[InlineData(AngularMode.Gradians, "33.3970g")]
		[InlineData(AngularMode.Radians, "0.5246r")]
		[InlineData(AngularMode.Surveyors, "N 59d56'34\" E")]
		public void AnglesAreFormattedInEachModeAndParsedBack(AngularMode mode, string expected)
		{
			// 0.001 rad is about 0.0573°, so the angle is 30.0573°. That is 33.397 grads, and
			// 30°3'26" in degrees, minutes and seconds. As a bearing it is 90 − 30.0573 = 59.9427°
			// east of north, or N 59°56'34" E.
			double radians = Math.PI / 6 + 0.001;
			string text;
			Assert.True(UnitUtils.Ang2Str(radians, out text, 0, 0, mode, Name.Radians, 4, AngularSuppressZero.DisplayAll, DisplayFormat.UsingSpaces));
			Assert.Equal(expected, text);
			double back;
			// The text is parsed back with output in radians. The round trip must agree to 4
			// places.
			Assert.True(UnitUtils.Str2Ang(text, out back, 0, 0, Name.Radians, Name.Degrees));
			Assert.Equal(radians, back, 4);
		}

		[Fact]
		public void AnglesCountFromTheBaseAngleInTheirDirection()
		{
			string text;
			// With base angle π/2 and direction 1, the 30° input is reported as 60.00, the 60°
			// that lies between it and the base.
			Assert.True(UnitUtils.Ang2Str(Math.PI / 6, out text, Math.PI / 2, 1, AngularMode.DecimalDegrees, Name.Radians, 2, AngularSuppressZero.DisplayAll, DisplayFormat.UsingSpaces));
			Assert.Equal("60.00", text);
			// At precision 6 with SuppTrail, the seconds show as 26.26.
			Assert.True(UnitUtils.Ang2Str(Math.PI / 6 + 0.001, out text, 0, 0, AngularMode.DegMinSec, Name.Radians, 6, AngularSuppressZero.SuppTrail, DisplayFormat.UsingSpaces));
			Assert.Equal("30d3.00'26.26\"", text);
		}

		[Fact]
		public void AnAngleInTheDefaultUnitIsTakenInTheUnitOfItsMode()
		{
			string text;
			// Name.Default is read as radians in Radians mode, so π/6 prints as 0.5236r.
			Assert.True(UnitUtils.Ang2Str(Math.PI / 6, out text, 0, 0, AngularMode.Radians, Name.Default, 4, AngularSuppressZero.DisplayAll, DisplayFormat.UsingSpaces));
			Assert.Equal("0.5236r", text);
		}

		[Fact]
		public void AreasAndVolumesConvertBothWays()
		{
			string text;
			double value;
			// 2,500,000 mm² is 2.5 m².
			Assert.True(UnitUtils.Area2Str(2500000, out text, Name.Millimeters, Name.Meters, LinearMode.Decimal, 2, LinearSuppressZero.NoSuppress, DisplayFormat.UsingSpaces));
			Assert.Equal("2.50", text);
			Assert.True(UnitUtils.Str2Area("2.5 m²", out value, Name.Millimeters, Name.Millimeters));
			Assert.Equal(2500000, value, 3);
			// 2000 cm³ × 0.000001 is 0.002 m³, printed at 4 places as "0.0020".
			Assert.True(UnitUtils.Volume2Str(2000, out text, Name.Centimeters, Name.Meters, LinearMode.Decimal, 4, LinearSuppressZero.NoSuppress, DisplayFormat.UsingSpaces));
			Assert.Equal("0.0020", text);
			Assert.True(UnitUtils.Str2Volume("0.002 m³", out value, Name.Centimeters, Name.Centimeters));
			Assert.Equal(2000, value, 6);
		}

		[Fact]
		public void UnitsComeFromTheXmlConfig()
		{
			// The factor is the ratio of multipliers: 0.3048 / 0.001 = 304.8.
			Assert.Equal(304.8, UnitUtils.GetUnitFactor(MeasureCategory.Linear, Name.Feet, Name.Millimeters), 9);
			Assert.Equal("ft", UnitUtils.GetUnitString(MeasureCategory.Linear, Name.Feet));
			Assert.Equal("'", UnitUtils.GetUnitString(MeasureCategory.Linear, Name.Feet, false));
			MeasureCategory category;
			Name unit;
			// The lookup finds "cm" in the linear group.
			Assert.True(UnitUtils.FindMeasureUnitByDefaultName("cm", out category, out unit));
			Assert.Equal(MeasureCategory.Linear, category);
			Assert.Equal(Name.Centimeters, unit);
		}
	}
}
