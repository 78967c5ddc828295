/*
 * Binds a position combo box to a property that stores the part position as a string. The getter
 * finds the first item in the dialog's Positions whose PartPosition equals the stored string, or
 * returns null. The setter stores the item's PartPosition, or an empty string for null. Unlike the
 * object-type binding, the callback here receives the chosen item, not the string.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Pelvira.Wpf.ViewModels;
using Pelvira.AplicationServices;
using McKM.UI.Models;

namespace McKM.UI.ViewModels
{
	public class Multi_IMcDynamicProperties_Objects_PositionProperty_ViewModel : Multi_IMcDynamicProperties_Objects_Property_BaseViewModel
	{
		private KmObjectInstance_EditDialogViewModel m_dialogVM = null;
		public Multi_IMcDynamicProperties_Objects_PositionProperty_ViewModel
			(KmObjectInstance_EditDialogViewModel dialogVM, Multi_IMcDynamicProperties_Objects_Property prop, OnValueChanged onValueChanged)
			: base(onValueChanged, prop)
		{
			m_dialogVM = dialogVM;
		}

		public PositionComboboxItemViewModel Value
		{
			get
			{
				if (m_dialogVM != null && m_property != null && !m_property.IsValuesDifferent)
				{
					ObservableCollection<PositionComboboxItemViewModel> col = m_dialogVM.Positions;
					// An empty or missing position list yields no selection.
					if (col != null && col.Count() > 0)
					{
						string strPosition = m_property.GetValue() as string;
						if(!string.IsNullOrEmpty(strPosition)) 
						{				
							var posVM = col.FirstOrDefault(p => 0 == System.String.Compare(strPosition, p.PartPosition));
							if (posVM != null)
								return posVM;
						}
					}
				}
				return null;
			}

			set
			{
				if (m_property != null)
				{
					string sNewValue = string.Empty;
					if (value != null)
						sNewValue = value.PartPosition;
					
					// The callback receives the item view model, which may be null when the
					// selection was cleared.
					if (m_property.TryToSetValue(sNewValue) && m_OnValueChanged != null)
						m_OnValueChanged(value);
				}

				NotifyPropertyChanged(() => Value);
				NotifyPropertyChanged(() => IsValuesDifferent);
			}
		}
	}
}
