namespace McKM
{
    /// <summary>How the designation of a reinforcement element is made.</summary>
    public enum RfDesignationType
    {
        None,
        Empty,
        Standard,
        ByStandard,
    }
}
