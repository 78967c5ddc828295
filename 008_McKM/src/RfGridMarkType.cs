namespace McKM
{
    /// <summary>What the mark of a grid shows (the flags combined with |), or the note it shows.</summary>
    [System.Flags]
    public enum RfGridMarkType
    {
        None = 0,
        Position = 0x1,
        Count = 0x2,
        SecondLineStep = 0x4,
        SecondLineDiameterClass = 0x8,
        NoteMark = 0x10,
        NoteDenomination = 0x20,
        ByDetails = 0x40,
    }
}
