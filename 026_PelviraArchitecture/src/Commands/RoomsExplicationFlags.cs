using System;

namespace Pelvira.Architecture.Commands
{
    /// <summary>What the rooms explication shows (RoomsExplicationSettings, kept in the drawing).</summary>
    [Flags]
    [Serializable]
    public enum RoomsExplicationFlags
    {
        None = 0,
        DisplayApartmentHeadings = 1,
        DisplayApartmentArea = 2,
        DisplayCategory = 4,
        DisplayStoreyHeadings = 8,
        ExcludeWallFinishing = 16
    }
}
