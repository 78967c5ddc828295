namespace McKM
{
    /// <summary>The kind of the bars of a grid: working, distribution, or all.</summary>
    public enum RfReinfType
    {
        All,
        Work,
        Distrib,
    }
}
