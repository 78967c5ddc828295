/*
 * Binds a material field to a property over the selected objects. It shows the shared value as
 * text, or the placeholder given at construction when the values differ, there is no property, or
 * the value is null. Writes go through TryToSetValue, and the callback fires only if the write is
 * accepted.
 */
using System.Windows.Controls;
using Pelvira.Wpf.ViewModels;
using Pelvira.AplicationServices;
using McKM.UI.Models;


namespace McKM.UI.ViewModels
{
	public class Multi_IMcDynamicProperties_Objects_MaterialProperty_ViewModel : Multi_IMcDynamicProperties_Objects_Property_BaseViewModel
	{
		private string m_DifferentValue = string.Empty;
		public Multi_IMcDynamicProperties_Objects_MaterialProperty_ViewModel
			(Multi_IMcDynamicProperties_Objects_Property prop, string differentValue, OnValueChanged onValueChanged) : base(onValueChanged, prop)
		{
			m_DifferentValue = differentValue;
		}

		public string Value
		{
			get
			{
				if (m_property != null && !m_property.IsValuesDifferent)
				{
					object material_val = m_property.GetValue();
					if (material_val != null)
						return material_val.ToString();
				}
				// The same placeholder covers mixed values, a missing property and a null value.
				return m_DifferentValue;
			}

			set
			{				
				if(m_property != null) 
				{
					bool bSetResult = m_property.TryToSetValue(value); 
					if(bSetResult && m_OnValueChanged != null)
						m_OnValueChanged(value);
				}

				NotifyPropertyChanged(() => Value);
				NotifyPropertyChanged(() => IsValuesDifferent);
			}
		}
	}
}
