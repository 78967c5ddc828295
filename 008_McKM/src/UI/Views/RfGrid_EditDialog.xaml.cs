/*
 * Builds the grid dialog from XAML, then passes Init the owner handle and the view model.
 */
using System;
using McKM.UI.Controls;
using McKM.UI.ViewModels;

namespace McKM.UI.Views
{
    /// <summary>The edit dialog of reinforcement grids.</summary>
    public partial class RfGrid_EditDialog : KmEditDialog
    {
        public RfGrid_EditDialog(IntPtr parentHandle, RfGrid_EditDialogViewModel vm)
        {
            // InitializeComponent comes first, so the XAML content exists before Init receives the
            // view model.
            InitializeComponent();
            Init(parentHandle, vm, vm.WritePropertiesToRegistry);
        }
    }
}
