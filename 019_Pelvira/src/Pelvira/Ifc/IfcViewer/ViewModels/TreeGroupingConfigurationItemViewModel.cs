/*
 * One row of the grouping dialog: holds the selected key and offers the owner dialog's shared key
 * list as its choices.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

using Pelvira.Wpf.ViewModels;


namespace Pelvira.Ifc.IfcViewer.ViewModels
{
	internal class TreeGroupingConfigurationItemViewModel : ViewModelBase
	{
		private readonly TreeGroupingConfigurationDialogViewModel _ownerVm;
		private GroupingConfigurationKey _value;


		public TreeGroupingConfigurationItemViewModel(TreeGroupingConfigurationDialogViewModel ownerVm, GroupingConfigurationKey value)
        {
            this._ownerVm = ownerVm;
			this._value = value;
		}


		public GroupingConfigurationKey SelectedValue
		{
            get { return _value; }
			set
			{
				// Comparison is by reference, so a different instance with the same Key still
				// counts as a change and raises PropertyChanged.
				if (!ReferenceEquals(_value, value))
				{
					_value = value;
                    NotifyPropertyChanged(() => SelectedValue);
				}
			}
		}

        public List<GroupingConfigurationKey> AvailableValues { get { return _ownerVm.AvailableItemValues; } }
	}
}
