namespace McKM
{
    /// <summary>What the mark of a distribution shows (combined with |): the mark, position, diameter and class, count, length, step, and what its second line shows.</summary>
    [System.Flags]
    public enum RfDistributionMarkFlags : uint
    {
        None = 0,
        NoMark = None,
        Mark = 0x1,
        Position = 0x2,
        DiameterClass = 0x4,
        Count = 0x8,
        Length = 0x10,
        Step = 0x20,
        SecondLineStep = 0x40,
        SecondLineDiameterClass = 0x80,
    }
}
