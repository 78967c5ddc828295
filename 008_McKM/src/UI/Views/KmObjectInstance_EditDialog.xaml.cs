/*
 * Builds the profile dialog from its XAML, then gives Init the owner window handle, the view model
 * and that view model's registry-writing method.
 */
using System;
using McKM.UI.Controls;
using McKM.UI.ViewModels;

namespace McKM.UI.Views
{
    /// <summary>The edit dialog of profiles (columns and beams).</summary>
    public partial class KmObjectInstance_EditDialog : KmEditDialog
    {
        public KmObjectInstance_EditDialog(IntPtr parentHandle, KmObjectInstance_EditDialogViewModel vm)
        {
            InitializeComponent();
            Init(parentHandle, vm, vm.WritePropertiesToRegistry);
        }
    }
}
