/*
 * Mutable pair of two values that only code in this assembly can construct.
 */
namespace McKM
{
  public class Tuple35<T1, T2>
  {
    public T1 First { get; set; }
    public T2 Second { get; set; }
    internal Tuple35(T1 first, T2 second)
    {
      First = first;
      Second = second;
    }
  }
}
