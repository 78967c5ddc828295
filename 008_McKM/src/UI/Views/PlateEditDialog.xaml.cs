/*
 * Builds the plate dialog from XAML, then passes Init the owner handle, the view model and its
 * WritePropertiesToRegistry method.
 */
using System;
using McKM.UI.Controls;
using McKM.UI.ViewModels;

namespace McKM.UI.Views
{
    /// <summary>The edit dialog of plates.</summary>
    public partial class PlateEditDialog : KmEditDialog
    {
        public PlateEditDialog(IntPtr parentHandle, PlateEditDialog_ViewModel vm)
        {
            InitializeComponent();
            Init(parentHandle, vm, vm.WritePropertiesToRegistry);
        }
    }
}
