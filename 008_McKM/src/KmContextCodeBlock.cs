namespace McKM
{
    /// <summary>The ids of the items of a plate's context menu.</summary>
    public enum KmContextCodeBlock
    {
        OnOffCodeView,
        CreateAsmBasedOnPlate,
        RemoveHoleBlock,
        CreateChamferBlock,
        CreateFillets,
    }
}
