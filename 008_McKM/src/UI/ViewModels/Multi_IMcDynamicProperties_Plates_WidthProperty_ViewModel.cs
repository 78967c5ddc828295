/*
 * Shows and edits a plate width as text in the current linear units. A stored -1.0, a non-double
 * value or a failed format shows as empty text. Empty input clears the width flag on a plate width
 * property. Text that does not parse leaves the property unchanged. The callback is invoked after
 * every write with the raw text, whether or not anything was stored.
 */
using System.Windows.Controls;
using Pelvira.Wpf.ViewModels;
using Pelvira.AplicationServices;
using Pelvira.Units;
using McKM.UI.Models;

namespace McKM.UI.ViewModels
{
	public class Multi_IMcDynamicProperties_Plates_WidthProperty_ViewModel : Multi_IMcDynamicProperties_Objects_Property_BaseViewModel
	{
		public Multi_IMcDynamicProperties_Plates_WidthProperty_ViewModel(Multi_IMcDynamicProperties_Objects_Property prop, OnValueChanged onValChanged)
			: base(onValChanged, prop)
		{
		}

		public string Value
		{
			get
			{
				if (m_property != null && !m_property.IsValuesDifferent)
				{
					object dWidth = m_property.GetValue();
					if (dWidth is double)
					{
						double val = (double)dWidth;
						// -1.0 is treated as "no width set" and shown as empty text.
						if (Pelvira.Util.FEQ(val, -1.0))
							return string.Empty;

						try
						{
							string sVal;
							if (UnitUtils.Lin2Str(val, out sVal))
								return sVal;
						}
						catch { }
					}
				}

				return string.Empty;
			}

			set
			{
				if (string.IsNullOrEmpty(value))
				{
					// Clearing applies only when the property is the plate width kind; for other
					// properties, empty input changes nothing.
					var platesWidthProperty = m_property as Multi_IMcDynamicProperties_Plates_WidthProperty;
					if (platesWidthProperty != null)
					{
						platesWidthProperty.ClearWidthSetted();
					}
				}
				else
				{
					double dNewVal;
					// Str2Lin parses the text in the current units; on failure the stored width
					// stays as it was.
					if (UnitUtils.Str2Lin(value, out dNewVal))
					{
						m_property.TryToSetValue(dNewVal);
					}
				}

				// The callback fires even when nothing was stored, with the text as typed.
				if (m_OnValueChanged != null)
					m_OnValueChanged(value);

				NotifyPropertyChanged(() => Value);
				NotifyPropertyChanged(() => IsValuesDifferent);
			}
		}
	}
}
