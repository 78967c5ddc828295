/*
 * Builds the specification types window from XAML, then passes Init the owner handle and the view
 * model.
 */
using System;
using McKM.UI.ViewModels;

namespace McKM.UI.Views
{
    /// <summary>The window of the reinforcement specification's types (RfSpecificationsSettingsDialogViewModel).</summary>
    public partial class RfSpecificationsSettingsDialog
    {
        public RfSpecificationsSettingsDialog(IntPtr parentHandle, RfSpecificationsSettingsDialogViewModel vm)
        {
            InitializeComponent();
            // The edit dialogs pass WritePropertiesToRegistry here; this window passes an action
            // that does nothing.
            Init(parentHandle, vm, () => { });
        }
    }
}
