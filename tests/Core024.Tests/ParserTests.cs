using System.Collections.Generic;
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

		/// <summary>
		/// 008's joints: component scripts assign qualified names from the joint's parameters; a copied
		/// component gets the script with its qualifier renamed.
		/// </summary>
		[Fact]
		public void ScriptAssignsQualifiedNames()
		{
			McParser parser = new McParser();
			parser.SetVariableValue("Width", 200.0);
			Dictionary<string, object> assigned = new Dictionary<string, object>();
			parser.VariableAssign += (s, e) => assigned[e.VariableName] = e.VariableValue;
			string script = parser.ReplaceName("p1.Length = Width / 2 ^ 2; p1.Name = \"p1.\" + p1.Length", "p1", "p2", false);
			Assert.True(parser.ExecuteScript(script));
			Assert.Equal(50.0, assigned["p2.Length"]);
			Assert.Equal("p1.50", parser.GetVariableValue("p2.Name"));
		}
	}
}
