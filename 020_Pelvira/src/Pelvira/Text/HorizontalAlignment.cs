using System;

namespace Pelvira.Text
{
    /// <summary>
    /// Serializable with fixed int values, so stored numbers must not be renumbered.
    /// </summary>
    [Serializable]
    public enum HorizontalAlignment : int
    {
        Left = 0,  // По левому краю
        Center = 1,  // По центру
        Right = 2,  // По правому краю
        Justify = 3,  // По ширине
    }
}
