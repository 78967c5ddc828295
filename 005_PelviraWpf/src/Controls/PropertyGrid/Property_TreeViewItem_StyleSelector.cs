/*
 * Picks a TreeViewItem style for each row: group rows get the group style, and all other rows get
 * the property style.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pelvira.Wpf.Controls.PropertyGrid
{
	public class Property_TreeViewItem_StyleSelector : StyleSelector
	{
		public Style Group_TreeViewItem_Style
		{
			get;
			set;
		}

		public Style Property_TreeViewItem_Style
		{
			get;
			set;
		}

		/// <summary>
		/// Returns null for any container that is not a TreeViewItem; either style may also be null
		/// if it was never assigned.
		/// </summary>
		public override Style SelectStyle(object item, DependencyObject container)
		{
			if (container is TreeViewItem)
			{
				if (item is System.Windows.Data.CollectionViewGroup)
					return Group_TreeViewItem_Style;

				return Property_TreeViewItem_Style;
			}

			return null;
		}
	}
}
