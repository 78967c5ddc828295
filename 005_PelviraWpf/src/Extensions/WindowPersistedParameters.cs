/*
 * Flags choosing which window properties persist; combine them bitwise, as the composite members
 * do.
 */
using System;

namespace Pelvira.Wpf.Extensions
{
    #region enum WindowPersistedParameters

    [Flags]
    public enum WindowPersistedParameters : uint
    {
        None = 0x00,
        X = 0x01,
        Y = 0x02,
        Width = 0x04,
        Height = 0x08,

        Maximized = 0x10,
        Visibility = 0x20,
        Focus = 0x40,

        Location = X | Y,
        Position = Location,
        Size = Width | Height,
        SizeAndLocation = Size | Location,
        /// <summary>
        /// Every bit is set, so All also covers WindowState, FontSize and FontFamily, which are
        /// declared below it.
        /// </summary>
        All = 0xFFFFFFFF,

        /// <summary>Whether the window is maximized or normal.</summary>
        WindowState = 0x100,
        FontSize = 0x200,
        FontFamily = 0x400
    }
    #endregion
}
