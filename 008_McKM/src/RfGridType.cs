namespace McKM
{
    /// <summary>The kind of a reinforcement grid: custom, rectangular, diagonal, light ones and heavy ones by their working bars.</summary>
    public enum RfGridType
    {
        Custom,
        Rectangular,
        Diagonal,
        Light,
        LightOffset,
        LightConnectDistrib,
        HeavyWork,
        HeavyBothWork,
        HeavyCrosswiseWork,
        HeavyLenghtwiseWork,
    }
}
