/*
 * Evaluates numeric formulas against a parametric standard part and holds per-view settings for
 * it. The plain path passes the expression and the part to the parametric calculator. The runtime
 * path writes a small C# class whose method declares each numeric parameter as a local double,
 * checks the formula, compiles it in memory and invokes it. Both paths return 0 when there is no
 * part or no expression.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

using Pelvira;
using Pelvira.Runtime;

namespace McKM
{
    internal class SectionStdPart
    {
        /// <summary>
        /// Adds one StdPartSettings per view type, so all six views have an entry before any
        /// lookup.
        /// </summary>
        internal SectionStdPart() 
        {
            Pelvira.Objects.McParametricObject.ViewType[] mapViewType = { Pelvira.Objects.McParametricObject.ViewType.Front, Pelvira.Objects.McParametricObject.ViewType.Back, Pelvira.Objects.McParametricObject.ViewType.Top, Pelvira.Objects.McParametricObject.ViewType.Bottom, Pelvira.Objects.McParametricObject.ViewType.Left, Pelvira.Objects.McParametricObject.ViewType.Right };
            foreach (Pelvira.Objects.McParametricObject.ViewType viewType in mapViewType)
            {
                m_mapViewSettings[viewType] = new StdPartSettings(viewType);
            }
        }

        /// <summary>
        /// The part read by the single-argument and runtime evaluations; while it is null they
        /// return 0.
        /// </summary>
        internal Pelvira.Objects.McParametricObject m_StdPart = null;
        /// <summary>
        /// Iterated by the runtime path without a null check, so both collections must be assigned
        /// before it is called.
        /// </summary>
        internal Pelvira.Objects.ExValueCollection m_PublicParams = null;
        internal Pelvira.Objects.ExValueCollection m_ProtectedParams = null;
        internal Dictionary<Pelvira.Objects.McParametricObject.ViewType, StdPartSettings> m_mapViewSettings = new Dictionary<Pelvira.Objects.McParametricObject.ViewType, StdPartSettings>();
        internal Pelvira.Objects.McParametricCalculator m_calc = new Pelvira.Objects.McParametricCalculator();

        internal double GetExpressionResult(string sExpression)
        {
            return GetExpressionResult(sExpression, m_StdPart);
        }
        /// <summary>
        /// Lets a caller evaluate against a part other than m_StdPart while sharing the same
        /// calculator.
        /// </summary>
        internal double GetExpressionResult(string sExpression, Pelvira.Objects.McParametricObject StdPart)
        {
            if (null == StdPart || string.IsNullOrEmpty(sExpression))
            {
                return 0;
            }

            return m_calc.CalcExpression(sExpression, StdPart);
        }
        internal double _RunTime_GetExpressionResult(string sExpression)
        {
            if (null == m_StdPart || string.IsNullOrEmpty(sExpression))
            {
                return 0;
            }

            string[] references = { "System.dll", "System.Core.dll", "System.Data.dll" }; // ... других библиотек по надоб.
                                                                                          // Фрагмент программного кода, который необх. компил.
            StringBuilder sbCode = new StringBuilder();
            sbCode.AppendLine("using System;");
            sbCode.AppendLine("using System.Linq;");
            sbCode.AppendLine("using System.Text;");
            sbCode.AppendLine("using System.Data;");
            sbCode.AppendLine("namespace MultiCAD.RuntimeCode {");
            sbCode.AppendLine("public class RuntimeClass {");
            sbCode.AppendLine("public double CalcExpression() {");

            // Public parameters are written first, then protected ones. Only NUM parameters become
            // locals, and each one's name is recorded for the formula check. Values use the
            // invariant culture, so 2.5 is written with a dot in any locale.
            HashSet<string> names = new HashSet<string>();
            foreach (Pelvira.ExValue pp in m_PublicParams)
            {
                if (Pelvira.Services.ValTps.NUM == pp.ValueType)
                {
                    names.Add(pp.Name);
                    sbCode.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "double {0} = {1};\r\n", pp.Name, pp.AsNumber);
                }
            }
            foreach (Pelvira.ExValue pp in m_ProtectedParams)
            {
                if (Pelvira.Services.ValTps.NUM == pp.ValueType)
                {
                    names.Add(pp.Name);
                    sbCode.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "double {0} = {1};\r\n", pp.Name, pp.AsNumber);
                }
            }

            // Only a formula is compiled: numbers, operators, parentheses, the parameters (plain
            // names) and the members of Math; any other text gives 0, as a failed compilation does.
            Match formula = Regex.Match(sExpression, @"^(?>\d*\.?\d+(?:[eE][+-]?\d+)?|[\s+\-*/%(),?:<>=!&|]|(?<name>[\p{L}_][\p{L}\p{Nd}_]*(?:\.[\p{L}_][\p{L}\p{Nd}_]*)?))*$");
            // A parameter name that is not a plain identifier would make invalid source, so its
            // presence alone rejects the formula.
            if (!formula.Success || names.Any(name => !Regex.IsMatch(name, @"^[\p{L}_][\p{L}\p{Nd}_]*$")))
            {
                return 0;
            }
            // Each identifier must be a declared parameter or a Math member. With numeric
            // parameters W and H, W*2+Math.Sqrt(H) passes, while Z*2 or Console.Beep() returns 0.
            foreach (Capture name in formula.Groups["name"].Captures)
            {
                if (!names.Contains(name.Value) && !name.Value.StartsWith("Math.", StringComparison.Ordinal))
                {
                    return 0;
                }
            }
            // The formula becomes the initializer of result, so it must be a single C# expression
            // convertible to double.
            sbCode.AppendFormat(Pelvira.AplicationServices.McContext.GetCulture(), "double result = {0};\r\n", sExpression);

            sbCode.AppendLine("return result;}}}");
            string sSourceCode = sbCode.ToString(); // Объединяем & получаем полный исходный код.

            double rResult = 0;
            try
            {
                // Builds a library in memory against the three listed assemblies, without writing
                // a file.
                System.CodeDom.Compiler.CompilerParameters compilerParams = new System.CodeDom.Compiler.CompilerParameters();
                compilerParams.GenerateExecutable = false;
                compilerParams.GenerateInMemory = true;
                compilerParams.ReferencedAssemblies.AddRange(references);

                Microsoft.CSharp.CSharpCodeProvider csProvider = new Microsoft.CSharp.CSharpCodeProvider();
                System.CodeDom.Compiler.CompilerResults cResults = csProvider.CompileAssemblyFromSource(compilerParams, sSourceCode);

                int nErrors = cResults.Errors.Count;

                // The name must match the namespace and class written above. If no such type is
                // found, the result stays 0.
                object compiledObj = cResults.CompiledAssembly.CreateInstance("MultiCAD.RuntimeCode.RuntimeClass");
                if (null != compiledObj)
                {
                    MethodInfo cmpMethod = compiledObj.GetType().GetMethod("CalcExpression");
                    if (null != cmpMethod)
                    {
                        rResult = (double)cmpMethod.Invoke(compiledObj, new object[0]);
                    }
                }
            }
            catch(Exception ex)
            {
                // Any exception from compiling, loading or running the formula is reported here,
                // and the method returns 0.
                Pelvira.AplicationServices.McContext.DebugOutputMessage(ex);
            }

            return rResult;
        }
    }
}
