namespace McKM
{
    /// <summary>What of a reinforcement object must be rebuilt: its geometry, its mark notes, and whether its notes are shown.</summary>
    [System.Flags]
    public enum RfStateFlags : uint
    {
        None = 0,
        GeometryChanged = 0x1,
        MarkNoteChanged = 0x2,
        MarkNoteValid = 0x4,
        MarkNotesInvalid = 0x8,
        VisibleNotes = 0x10,
    }
}
