/*
 * Six comparison operators, internal to the assembly, and three public data kinds: string, number,
 * date.
 */
namespace CalvoNia.CustomControl
{
    internal enum LVFCompareMode
    {
        Equal = 0,
        NotEqual = 1,
        Greater = 2,
        GreaterEqual = 3,
        Less = 4,
        LessEqual = 5,
    }

    public enum LVFDataType
    {
        String = 0,
        Number = 1,
        Date = 2,
    }
}
