/*
 * Binds an object-type combo box to a property that stores the type's name as a string. The getter
 * finds the matching ObjectType_ViewModel in the dialog's KmObjectTypes by that name. It returns
 * null when values differ, the name is empty or no item matches. The setter stores the item's
 * name, or an empty string for null, and passes that string to the callback on success.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Pelvira.Wpf.ViewModels;
using Pelvira.AplicationServices;
using McKM.UI.Models;

namespace McKM.UI.ViewModels
{
	public class Multi_IMcDynamicProperties_Objects_ObjectTypeProperty_ViewModel : Multi_IMcDynamicProperties_Objects_Property_BaseViewModel
	{
		private KmObjectInstance_EditDialogViewModel m_dialogVM = null;
		public Multi_IMcDynamicProperties_Objects_ObjectTypeProperty_ViewModel
			(KmObjectInstance_EditDialogViewModel dialogVM, Multi_IMcDynamicProperties_Objects_Property prop, OnValueChanged onValueChanged)
			: base(onValueChanged, prop)
		{
			m_dialogVM = dialogVM;
		}

		public ObjectType_ViewModel Value
		{
			get
			{
				if (m_dialogVM != null && m_property != null && !m_property.IsValuesDifferent)
				{
					ObservableCollection<ObjectType_ViewModel> col = m_dialogVM.KmObjectTypes;
					
					string strVal = m_property.GetValue() as string;
					if (!string.IsNullOrEmpty(strVal))
					{
						// A case-sensitive, culture-aware comparison; the first item with an equal
						// name wins.
						var otVM = col.FirstOrDefault(t => 0 == System.String.Compare(strVal, t.Name));
						if (otVM != null)
							return otVM;
					}
				}
				return null;
			}

			set
			{
				if (m_property != null)
				{
					string sNewValue = string.Empty;
					// Clearing the selection writes an empty string rather than null.
					if (value != null)
						sNewValue = value.Name;
					
					if (m_property.TryToSetValue(sNewValue) && m_OnValueChanged != null)
						m_OnValueChanged(sNewValue);
				}

				NotifyPropertyChanged(() => Value);
				NotifyPropertyChanged(() => IsValuesDifferent);
			}
		}
	}
}
