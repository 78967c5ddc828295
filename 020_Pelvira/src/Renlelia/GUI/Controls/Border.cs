/*
 * Flags naming the edges, diagonals and inner lines of a border, so any set of them can be
 * combined.
 */
namespace Renlelia.GUI.Controls
{
    using System;

    [Flags()]
    public enum Border
    {
        None                = 0x00,
        Left                = 0x01,
        Right               = 0x02,
        Top                 = 0x04,
        Bottom              = 0x08,
        NESWDiagonal        = 0x10,
        NWSEDiagonal        = 0x20,
        InternalHorizontal  = 0x40,
        InternalVertical    = 0x80,
        /// <summary>
        /// 0xFF sets all eight single-bit values above.
        /// </summary>
        All                 = 0xFF
    }
}
