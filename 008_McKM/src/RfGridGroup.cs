namespace McKM
{
    /// <summary>The group of reinforcement grids: light, heavy, or all.</summary>
    public enum RfGridGroup
    {
        All,
        Light,
        Hard,
    }
}
