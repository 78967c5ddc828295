using Pelvira.Services;

namespace Pelvira.Objects
{
  /// <summary>
  /// Calculates expressions over a parametric part's parameters (its public ones, then its
  /// protected ones of other names), with the script parser (McParser).
  /// </summary>
  public class McParametricCalculator
  {
    /// <summary>The value of an expression over the part's numeric parameters; 0 when it cannot be calculated.</summary>
    public double CalcExpression(string expression, McParametricObject part)
    {
      if (part == null || string.IsNullOrEmpty(expression))
        return 0;
      using (McParser parser = new McParser())
      {
        foreach (ExValue value in part.Protected.ToList())
          if (value.ValueType == ValTps.NUM)
            parser.SetVariableValue(value.Name, value.AsNumber);
        foreach (ExValue value in part.Public.ToList())
          if (value.ValueType == ValTps.NUM)
            parser.SetVariableValue(value.Name, value.AsNumber);
        double result;
        if (!parser.ExecuteScript("__calc_result = " + expression) || !parser.GetRealVariableValue("__calc_result", out result))
          return 0;
        return result;
      }
    }
  }
}
