/*
 * Base for the multi-object property view models. It keeps the wrapped property and an optional
 * callback that derived setters invoke after a successful write. With no property,
 * IsValuesDifferent and IsReadOnly both report false. Update optionally reloads the property's
 * standard values before refreshing those two bindings.
 */
using System.Windows.Controls;
using System;
using System.Linq.Expressions;
using Pelvira.Wpf.ViewModels;
using McKM.UI.Models;


namespace McKM.UI.ViewModels
{
	public class Multi_IMcDynamicProperties_Objects_Property_BaseViewModel : ViewModelBase
	{
		public delegate void OnValueChanged(object newValue);
		/// <summary>
		/// May be null; every shown caller checks for null before invoking it.
		/// </summary>
		protected OnValueChanged m_OnValueChanged;
		protected Multi_IMcDynamicProperties_Objects_Property m_property;

		/// <summary>
		/// The callback is left null, so writes through such a view model notify no one.
		/// </summary>
		public Multi_IMcDynamicProperties_Objects_Property_BaseViewModel(
			Multi_IMcDynamicProperties_Objects_Property prop) : this(null, prop) { }

		public Multi_IMcDynamicProperties_Objects_Property_BaseViewModel(
			OnValueChanged valueChangedDelegate,
			Multi_IMcDynamicProperties_Objects_Property prop)
		{
			m_OnValueChanged = valueChangedDelegate;
			m_property = prop;
		}

		public virtual bool IsValuesDifferent
		{
			get
			{
				return m_property == null ? false : m_property.IsValuesDifferent;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return m_property == null ? false : m_property.IsReadOnly;
			}
		}

		/// <summary>
		/// Refreshes the bindings; with true, the property's standard values are read again first.
		/// </summary>
		public virtual void Update(bool bUpdatePropertyModel = false)
		{
			if (bUpdatePropertyModel && m_property != null)
				m_property.Update_StandardValues();
			NotifyPropertyChanged(() => IsValuesDifferent);
			NotifyPropertyChanged(() => IsReadOnly);
		}

		/// <summary>
		/// Lets outside code raise a change notification on this view model, since
		/// NotifyPropertyChanged is reached only from the base.
		/// </summary>
		public void CallNotifyPropertyChanged<T>(Expression<Func<T>> property)
		{
			base.NotifyPropertyChanged(property);
		}
	}
}
