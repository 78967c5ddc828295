namespace McKM
{
    /// <summary>What the denomination of a reinforcement element shows (combined with |).</summary>
    [System.Flags]
    public enum RfDenominationFlags
    {
        Type = 0x1,
        Size = 0x2,
        FractionSize = 0x4,
        Length = 0x8,
        Mark = 0x10,
    }
}
