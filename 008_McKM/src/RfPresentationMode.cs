namespace McKM
{
    /// <summary>How a reinforcement object is drawn: in full (a new object's mode), as its end bars, schematically, as the object it is made from, or as its bars with that object.</summary>
    public enum RfPresentationMode
    {
        FullView,
        FiniteBars,
        Schematic,
        SourceObject,
        FiniteBarsWithSource,
        WithAllBars,
    }
}
