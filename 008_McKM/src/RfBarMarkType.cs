namespace McKM
{
    /// <summary>What the note of a bar shows.</summary>
    public enum RfBarMarkType
    {
        None,
        NoNote,
        NotePosition,
        NotePositionDiameterClass,
        NoteDiameterClass,
        NoteDiameterClassLength,
    }
}
