namespace McBimChecking.C3DNetWrapper
{
    /// <summary>
    /// Режим сравнения значения числового атрибута X с границами (левая граница - для
    /// односторонних режимов); в правиле задается номером
    /// </summary>
    public enum NumericCompareMode
    {
        Equals,
        LowerThanStrictly,
        LowerThanNotStrictly,
        GreaterThanStrictly,
        GreaterThanNotStrictly,
        InRangeBothStrictly,
        InRangeBothNotStrictly,
        InRangeLeftStrictlyRightNotStrictly,
        InRangeLeftNotStrictlyRightStrictly
    }
}
