/*
 * Binds a single generic property value over the selected objects, showing a placeholder when the
 * values differ. On a write, a value whose runtime type already matches the property's ValueType
 * is passed straight through; any other value goes through the property's converter first. A
 * conversion error is logged and nothing is set. The callback gets the value actually set, and
 * DisplayString shows the value's text or the localized "different values" text. Standard values
 * can be reloaded and rebound through Update_StandardValues.
 */
using System.Collections;
using System.Windows.Controls;
using System;
using Pelvira.Wpf.ViewModels;
using Pelvira.AplicationServices;
using McKM.UI.Models;

namespace McKM.UI.ViewModels
{
	public class Multi_IMcDynamicProperties_Objects_Property_ViewModel : Multi_IMcDynamicProperties_Objects_Property_BaseViewModel
	{
		private object m_DifferentValue;

		public Multi_IMcDynamicProperties_Objects_Property_ViewModel
			(Multi_IMcDynamicProperties_Objects_Property prop, object diffrentValue) : this(prop, null, diffrentValue) { }

		public Multi_IMcDynamicProperties_Objects_Property_ViewModel
			(Multi_IMcDynamicProperties_Objects_Property prop
			, OnValueChanged onValChanged
			, object diffrentValue)
			: base(onValChanged, prop)
		{
			m_DifferentValue = diffrentValue;
		}

		public object Value
		{
			get
			{
				// With no property, or mixed values, the placeholder from construction is shown
				// instead of a real value.
				return m_property == null || m_property.IsValuesDifferent
					? m_DifferentValue
					: m_property.GetValue();
			}

			set
			{
				bool bRes = false;

				object newVal = null;
				if (m_property != null)
				{
					var converter = m_property.Converter;
					if (converter != null)
					{
						try
						{
							// Example: with an integer property, a boxed 5 is set directly, while
							// the string "5" goes through ConvertFrom; a null value always goes
							// through the converter.
							if (value != null && m_property.ValueType == value.GetType())
							{
								newVal = value;
								bRes = m_property.TryToSetValue(value);
							}
							else
							{
								object valueFromConverter = converter.ConvertFrom(value);
								newVal = valueFromConverter;
								bRes = m_property.TryToSetValue(valueFromConverter);
							}
						}
						catch (Exception ex)
						{
							McContext.DebugOutputMessage(ex);
						}
					}
					else
					{
						// Without a converter the raw value is handed to the property to accept or
						// reject.
						newVal = value;
						bRes = m_property.TryToSetValue(value);
					}
				}

				// The callback gets the converted value, not the raw input.
				if (bRes && m_OnValueChanged != null)
					m_OnValueChanged(newVal);

				NotifyPropertyChanged(() => Value);
				NotifyPropertyChanged(() => IsValuesDifferent);
				// DisplayString is derived from Value, so it must be refreshed too.
				NotifyPropertyChanged(() => DisplayString);
			}
		}

		public ICollection StandardValues
		{
			get
			{
				return m_property == null ? null : m_property.StandardValues;
			}
		}

		public string DisplayString
		{
			get
			{
				// Mixed values show the localized resource text, not the placeholder that Value
				// returns.
				if (m_property != null && m_property.IsValuesDifferent)
					return Resources.Strings.DifferentValues;

				object val = Value;
				return val == null ? string.Empty : val.ToString();
			}
		}

		public void Update_StandardValues()
		{
			if (m_property != null)
			{
				m_property.Update_StandardValues();
			}
			// The notification is raised even without a property so the binding refreshes.
			NotifyPropertyChanged(() => StandardValues);
		}
	}
}
