namespace McKM
{
    /// <summary>
    /// Values of a bar's "CutMode" property (the host's "CutAcElements", how an overlapping
    /// element is cut) that 008 names: the welded rounding of clamps, the value clamps get by
    /// default when their settings are read back (RfBarInstance.ReadFromRegister; other bars get 1).
    /// </summary>
    public enum CutModeRoundingType
    {
        Welded = 2,
    }
}
