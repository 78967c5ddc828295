using System;
using Pelvira;
using Pelvira.Objects;
using Xunit;

namespace McKM.Tests
{
	/// <summary>The expressions of a standard part of a composite section, over the part's numeric parameters.</summary>
	[Collection("host")]
	public class SectionPartTests : BehindTheGate
	{
		/// <summary>A section's standard part whose public parameter b is 7.5 and protected parameter t is 2.</summary>
		private static object SectionPart()
		{
			McParametricObject part = new McParametricObject();
			part.Public.Add(new ExValue("b", 7.5));
			part.Protected.Add(new ExValue("t", 2.0));
			Type type = typeof(KmMain).Assembly.GetType("McKM.SectionStdPart");
			object sectionPart = Activator.CreateInstance(type, true);
			type.GetField("m_StdPart", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(sectionPart, part);
			type.GetField("m_PublicParams", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(sectionPart, part.Public);
			type.GetField("m_ProtectedParams", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(sectionPart, part.Protected);
			return sectionPart;
		}

		/// <summary>
		/// The compiled expression is a formula over the parameters and Math's members; text that
		/// is no such formula (a reading of today's date) is not run and gives 0.
		/// </summary>
		[Fact]
		public void TheCompiledExpressionIsAFormulaOverTheParameters()
		{
			object sectionPart = SectionPart();
			Assert.Equal(17.0, Call(sectionPart, "_RunTime_GetExpressionResult", "Math.Max(b, t) * 2 + t"));
			Assert.Equal(0.0, Call(sectionPart, "_RunTime_GetExpressionResult", "DateTime.Today.Year"));
		}

		/// <summary>A fractional parameter keeps its value in the compiled expression under a user interface whose decimal separator is a comma.</summary>
		[Fact]
		public void AFractionalParameterIsCompiledWithItsValueUnderACommaCulture()
		{
			object sectionPart = SectionPart();
			System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentUICulture;
			System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("ru-RU");
			try
			{
				Assert.Equal(15.0, Call(sectionPart, "_RunTime_GetExpressionResult", "b * 2"));
			}
			finally
			{
				System.Globalization.CultureInfo.CurrentUICulture = culture;
			}
		}
	}
}
