namespace McKM
{
    /// <summary>How a reinforcement object is drawn: schematically, in full, as its bars (with or without the object it is made from).</summary>
    public enum RfPresentationMode
    {
        Schematic,
        FullView,
        FiniteBars,
        FiniteBarsWithSource,
        SourceObject,
        WithAllBars,
    }
}
