/*
 * Flags naming which sides of a check button get a border, with named combinations.
 */
namespace Renlelia.GUI.Controls
{
    using System;
    using System.Windows.Forms;

    [Flags()]
    public enum CheckButtonBorders
    {
        /// <summary>
        /// Each single side takes its own bit, so the combined members below are plain ORs of them.
        /// </summary>
        None        = 0x00,
        Left        = 0x01,
        Right       = 0x02,
        Top         = 0x04,
        Bottom      = 0x08,
        LeftRight   = Left | Right,
        LeftTop     = Left | Top,
        LeftBottom  = Left | Bottom,
        LeftRightTop= Left | Right | Top,
        LeftRightBottom = Left | Right | Bottom,
        LeftTopBottom = Left | Top | Bottom,
        RightTop    = Right | Top,
        RightBottom = Right | Bottom,
        RightTopBottom = Right | Top | Bottom,
        TopBottom   = Top | Bottom,
        /// <summary>
        /// Equals 0x0F, the four side bits together.
        /// </summary>
        All = Left | Right | Top | Bottom
    }
}
