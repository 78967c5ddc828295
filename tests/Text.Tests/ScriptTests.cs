/*
 * Tests the statement evaluator and the script compiler. Operation parses an expression, and
 * Process evaluates it against a Context. The Context raises UnknownEntityRequest for names it
 * cannot resolve. Results may be wrapped several times in the processor's Object type, which Value
 * strips. Script compiles C# with a Main body, sets static fields from parameters and reads them
 * back.
 */
using System;
using System.Collections.Generic;
using Renlelia.Scripting;
using Renlelia.StatementProcessor;
using Xunit;
using SObject = Renlelia.StatementProcessor.Object;

public class ScriptTests
{
    static object Value(object o)
    {
        while (o is SObject) o = ((SObject)o).Value;
        return o;
    }

    [Fact]
    public void StatementsReadCellsAndRangesThroughTheContext()
    {
        var cells = new Dictionary<string, double> { { "A1", 1 }, { "B1", 2 }, { "A2", 3 }, { "B2", 4 } };
        var context = new Context();
        // Cell names absent from the dictionary leave Result unset.
        context.UnknownEntityRequest += (s, e) =>
        {
            double v;
            if (cells.TryGetValue(e.EntityName, out v)) e.Result = new SObject((object)v);
        };

        // A1 is 1 and B2 is 4, giving 5.
        Assert.Equal(5.0, Value(new Operation("A1+B2").Process(context)));
        var range = new Range("A1:B2");
        Assert.Equal("A1:B2", range.ToString());
        // Cells come back row by row: A1, B1, A2, B2 give 1, 2, 3, 4.
        var values = (SObject[])range.Process(context).Value;
        Assert.Equal(new object[] { 1.0, 2.0, 3.0, 4.0 }, Array.ConvertAll(values, v => Value(v)));
        // ConvertIndex maps the letters to an index and back, so appending 7 gives AB7.
        Assert.Equal("AB7", Pelvira.Util.ConvertIndex(Pelvira.Util.ConvertIndex("AB")) + 7);
        // A range whose first corner lies after its second is rejected.
        Assert.Throws<ArgumentException>(() => new Range("B2:A1"));
        // Rich text functions work on the RTF tree.
        Assert.Equal(@"{\rtf1\up4\fs13 m2}", Value(new Operation("FmtSuper(\"m2\";1)").Process(context)));
    }

    [Fact]
    public void ScriptCompilesCSharpAndRunsItWithParameters()
    {
        // Invoke sets X to 21 before Main runs, so Y reads 42.
        var script = new Script("public static int X; public static int Y; Main() { Y = X * 2; }", Language.CSharp);
        script.Invoke(new[] { new KeyValuePair<string, object>("X", 21) });
        Assert.Equal(42, script.GetParameter("Y"));

        Assert.Throws<ArgumentException>(() => new Script("Main() { undefined(); }", Language.CSharp));
    }

    [Fact]
    public void AScriptCompilesAfterOneCompiledInMemoryAndWhileADynamicAssemblyIsLoaded()
    {
        // One script compiles before a dynamic assembly is loaded, and another after.
        new Script("Main() { }", Language.CSharp);
        AppDomain.CurrentDomain.DefineDynamicAssembly(new System.Reflection.AssemblyName("Emitted"), System.Reflection.Emit.AssemblyBuilderAccess.Run);
        var script = new Script("public static int Y; Main() { Y = 5; }", Language.CSharp);
        script.Invoke(null);
        Assert.Equal(5, script.GetParameter("Y"));
    }

    static object Eval(string code)
    {
        // A fresh Context with no handlers, so cell names stay unresolved.
        return Value(new Operation(code).Process(new Context()));
    }

    [Fact]
    public void OperatorsOfThreePriorityLevelsGroupByPriority()
    {
        // 3^2 = 9, 2*9 = 18, then 1+18-4 = 15.
        Assert.Equal(15.0, Eval("1+2*3^2-4"));
    }

    [Fact]
    public void ASignedOperandInBracketsIsParsed()
    {
        Assert.Equal(-6.0, Eval("2*(-3)"));
    }

    [Fact]
    public void AFieldIsReadAfterABracketedGroup()
    {
        Assert.Null(Eval("(\"ab\").x"));
    }

    [Fact]
    public void NotOfANonEmptyStringIsFalse()
    {
        Assert.Equal(false, Eval("!(\"a\")"));
    }

    [Fact]
    public void ComparisonsBindTighterThanAndWhichBindsTighterThanOr()
    {
        Assert.Equal(true, Eval("1<2&&3<4"));
        // (1>2 && 0) is false, and false || 1 is true.
        Assert.Equal(true, Eval("1>2&&0||1"));
    }

    [Fact]
    public void EqualityLogicAndRemainderGiveTheirResults()
    {
        Assert.Equal(true, Eval("7%4==3"));
        Assert.Equal(false, Eval("(1<2)&&(2<1)"));
        // A non-empty string counts as true in ||.
        Assert.Equal(true, Eval("(2<1)||\"a\""));
    }

    [Fact]
    public void ASmallerStringIsLessThanALargerOne()
    {
        Assert.Equal(true, Eval("\"a\"<\"b\""));
    }

    [Fact]
    public void AStringIsGreaterOrEqualToItself()
    {
        Assert.Equal(true, Eval("\"a\">=\"a\""));
    }

    [Fact]
    public void RndOfADoubleGivesItsWholePart()
    {
        Assert.Equal(2.0, Eval("RND(2.7)"));
    }
}
