/*
 * Click handler for templated reset buttons: a button bound to a KmProjectionPropertyViewModel
 * asks that property's dialog view model to clear its override.
 */
using McKM.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace McKM.UI.Views
{
	public partial class McKMProjectionViewsResources : ResourceDictionary
	{
		private void ResetOverrideTreeButton_Click(object sender, RoutedEventArgs e)
		{
			if (sender is Button btn && btn.DataContext is KmProjectionPropertyViewModel rootPropVM)
				rootPropVM.DialogVM.ClearPropertyOverride(rootPropVM);
		}

	}
}
