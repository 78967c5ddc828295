namespace McKM
{
    /// <summary>How a reinforcement object is drawn: in full (a new distribution's mode: schematic needs a trajectory), schematically, as its bars (with or without the object it is made from).</summary>
    public enum RfPresentationMode
    {
        FullView,
        Schematic,
        FiniteBars,
        FiniteBarsWithSource,
        SourceObject,
        WithAllBars,
    }
}
