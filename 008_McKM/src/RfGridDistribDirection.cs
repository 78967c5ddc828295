namespace McKM
{
    /// <summary>A direction of the bars of a grid.</summary>
    public enum RfGridDistribDirection
    {
        Horizontal,
        Vertical,
        Top,
    }
}
