/*
 * Builds the bar dialog from XAML, then passes Init the owner handle and the view model.
 */
using System;
using McKM.UI.Controls;
using McKM.UI.ViewModels;

namespace McKM.UI.Views
{
    /// <summary>The edit dialog of reinforcement bars.</summary>
    public partial class RfBarf_EditDialog : KmEditDialog
    {
        public RfBarf_EditDialog(IntPtr parentHandle, RfBar_EditDialogViewModel vm)
        {
            InitializeComponent();
            // WritePropertiesToRegistry is passed here as a delegate and not called; Init receives
            // it.
            Init(parentHandle, vm, vm.WritePropertiesToRegistry);
        }
    }
}
