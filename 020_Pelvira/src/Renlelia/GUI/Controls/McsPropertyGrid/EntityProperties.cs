/*
 * Flags choosing entity properties; All sets every bit through 0xFF.
 */
namespace Renlelia.GUI.Controls.McsPropertyGrid
{
    using System;

    [Flags()]
    public enum EntityProperties
    {
        None = 0x00,
        Color = 0x01,
        LineWeight = 0x02,
        LineType = 0x04,
        Layer = 0x08,
        All = 0xFF
    }
}
