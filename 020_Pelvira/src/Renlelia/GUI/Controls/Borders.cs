using System;


namespace Renlelia.GUI.Controls
{
    /// <summary>
    /// Set of possible borders.
    /// </summary>
    [Flags]
    public enum Borders
    {
        /// <summary> No borders. </summary>
        None = 0,

        /// <summary> Left border. </summary>
        Left = 0x01,

        /// <summary> Right border. </summary>
        Right = 0x02,

        /// <summary> Top border. </summary>
        Top = 0x04,

        /// <summary> Bottom border. </summary>
        Bottom = 0x08,

        /// <summary> Top left to bottom right diagonal. </summary>
        NESWDiagonal = 0x10,

        /// <summary> Bottom left to top right diagonal. </summary>
        NWSEDiagonal = 0x20,

        /// <summary> Horizontal internal borders. </summary>
        InternalHorizontal = 0x40,

        /// <summary> Vertical internal borders. </summary>
        InternalVertical = 0x80
    }
}
