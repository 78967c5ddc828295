/*
 * Chooses when an editor value updates: by default, on change, on focus loss or by timer.
 */
using System.Windows;

namespace Pelvira.Wpf.Controls.PropertyGrid.Editors
{
    #region enum EditorUpdatingType
    public enum EditorUpdatingType
    {
        Default,
        PropertyChanged,
        LostFocus,
        ByTimer
    }
    #endregion
}
