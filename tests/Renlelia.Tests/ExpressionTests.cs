/*
 * Checks the expression evaluator: each case parses a text into an Operation, processes it in a
 * Context and compares the result's string form, with the host started before every test.
 */
using Renlelia.Scripting.Expressions;
using Xunit;

namespace Renlelia.Tests
{
	[Collection("host")]
	public class ExpressionTests
	{
		public ExpressionTests()
		{
			// xUnit builds a new instance for each test, so every test runs on a freshly reset
			// database and data service with a new drawing.
			Host.Start();
		}

		private static string Eval(string code, Context context = null)
		{
			// A null context becomes an empty Context.
			return new Operation(code).Process(context ?? new Context()).ToString();
		}

		[Fact]
		public void TheFunctionsFileLoadedAtStartGivesFunctionsAliasesAndConstants()
		{
			Assert.Equal("7", Eval("max(2; 7; 3)"));
			Assert.Equal("6", Eval("total(1; 2; 3)"));
			Assert.Equal("3.14", Eval("round(PI; 2)"));
			Assert.Equal("The sum of the numbers", FunctionsDescription.GetDescription("sum"));
		}

		[Fact]
		public void OperatorsFollowTheirPrecedence()
		{
			Assert.Equal("14", Eval("2+3*4"));
			Assert.Equal("20", Eval("(2+3)*4"));
			Assert.Equal("8", Eval("2^3"));
			Assert.Equal("true", Eval("1+1!=3"));
			Assert.Equal("false", Eval("2<1"));
			Assert.Equal("ab", Eval("\"a\"+\"b\""));
			Assert.Equal("-1", Eval("-3+2"));
		}

		[Fact]
		public void OperatorsOfThreePriorityLevelsGroupByPriority()
		{
			// Worked: 3^2 is 9, 2*9 is 18, then 1+18-4 gives 15.
			Assert.Equal("15", Eval("1+2*3^2-4"));
		}

		[Fact]
		public void ComparisonsBindTighterThanAndWhichBindsTighterThanOr()
		{
			Assert.Equal("true", Eval("1<2&&3<4"));
			// (1>2&&0) is false, then ||1 gives true; grouping as 1>2&&(0||1) would give false.
			Assert.Equal("true", Eval("1>2&&0||1"));
		}

		[Fact]
		public void EqualityLogicAndRemainderGiveTheirResults()
		{
			Assert.Equal("true", Eval("7%4==3"));
			Assert.Equal("false", Eval("(1<2)&&(2<1)"));
			Assert.Equal("true", Eval("(2<1)||\"a\""));
		}

		[Fact]
		public void ASignedOperandInBracketsIsParsed()
		{
			Assert.Equal("-6", Eval("2*(-3)"));
		}

		[Fact]
		public void NotOfANonEmptyStringIsFalse()
		{
			Assert.Equal("false", Eval("!(\"a\")"));
		}

		[Fact]
		public void NamesComeFromTheContextItsPrototypeOrItsRequestHandler()
		{
			Context context = new Context();
			context.Add("width", 4);
			Assert.Equal("12", Eval("width*3", context));
			context.UnknownEntityRequest += (sender, e) => e.Result = e.EntityName.Length;
			// width comes from the context as 4; height is unknown, so the handler answers its
			// name's length, 6, giving 10.
			Assert.Equal("10", Eval("width+height", context));
		}
	}
}
