/*
 * Alternates row styles in a TreeDataGrid by asking the grid's container generator for the row's
 * index. Odd indexes get StyleDark and even ones get StyleLight, so row 0 is light and row 1 is
 * dark.
 */
using System.Windows;
using System.Windows.Controls;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Wpf.Controls.TreeDataGrid;
using McKM.ProjectManager.ViewModels;

namespace McKM.ProjectManager
{
	class ProjectTreeStyleSelector : StyleSelector
	{
		public Style StyleLight { get; set; }
		public Style StyleDark { get; set; }
		public override Style SelectStyle(object item, System.Windows.DependencyObject container)
		{			
			TreeDataGrid parenttreeview = ItemsControl.ItemsControlFromItemContainer (container) as TreeDataGrid;
            				
			int index = parenttreeview.ItemContainerGenerator.IndexFromContainer(container);

			if ( index % 2 != 0 )
			{
				return this.StyleDark;
			}
			return this.StyleLight;
		}
	}
}
