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
}
