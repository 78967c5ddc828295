using System;
using System.Linq.Expressions;

namespace Pelvira
{
  public static partial class Util
  {
    /// <summary>The name of the variable, field or property in an expression such as () => name.</summary>
    public static string GetNameOf<T>(Expression<Func<T>> expression)
    {
      Expression body = expression.Body;
      if (body is UnaryExpression unary)
        body = unary.Operand;
      return ((MemberExpression)body).Member.Name;
    }
  }

  /// <summary>The tolerant comparisons of Util, called on the first number (a.FEQ(b); a.FLT() against nought).</summary>
  public static class DoubleComparisons
  {
    public static bool FEQ(this double a, double b) { return Util.FEQ(a, b); }
    public static bool FNE(this double a, double b) { return Util.FNE(a, b); }
    public static bool FGT(this double a, double b) { return Util.FGT(a, b); }
    public static bool FGT(this double a, double b, double tol) { return Util.FGT(a, b, tol); }
    public static bool FGE(this double a, double b) { return Util.FGE(a, b); }
    public static bool FLT(this double a, double b) { return Util.FLT(a, b); }
    public static bool FLT(this double a) { return Util.FLT(a); }
    public static bool FLE(this double a, double b) { return Util.FLE(a, b); }
    public static bool FLE(this double a, double b, double tol) { return Util.FLE(a, b, tol); }
  }
}
