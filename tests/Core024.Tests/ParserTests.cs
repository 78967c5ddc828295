using Pelvira.Objects;
using Xunit;

namespace Core024.Tests
{
	public class ParserTests
	{
		/// <summary>
		/// The calculator runs "expressionresult = ..." with pi set; a name it doesn't know is asked
		/// of the caller at its place in the caller's own expression.
		/// </summary>
		[Fact]
		public void CalculatorAsksForUnknownNamesAtTheirPlace()
		{
			McParserCalculator calculator = new McParserCalculator();
			int position = -1;
			calculator.VariableNotFound += (s, e) => { position = e.Position; e.VariableValue = 3.0; };
			double result;
			Assert.True(calculator.Calculate("2*(w + 1) - pi", out result));
			Assert.Equal(8 - System.Math.PI, result, 9);
			Assert.Equal(3, position);
			Assert.False(calculator.Calculate("2*(w + 1", out result));
		}
	}
}
