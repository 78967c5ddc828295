/*
 * A view model for a pile's position field in the pile edit dialog. It maps the property's string
 * value to the matching item in the dialog's Positions list, and writes the chosen item's
 * PartPosition back to the property.
 */
using System.Linq;
using System.Collections.ObjectModel;
using Pelvira;
using Pelvira.AplicationServices;
using McKM.UI.Models;
using McKM.UI.ViewModels;

namespace McKM.UI.ViewModels
{
	#region PropertiesViewModels

	public class PilePosition_PropertyViewModel : Multi_IMcDynamicProperties_Objects_Property_BaseViewModel
	{
		#region Свойства клсса
		public PositionComboboxItemViewModel Value
		{
			get
			{
				// Null is returned when the edited objects hold different values, when the list is
				// empty, or when no item's PartPosition equals the value under string.Compare.
				if( m_dialogVM != null && m_property != null && m_property.IsValuesDifferent == false )
				{
					ObservableCollection<PositionComboboxItemViewModel> positions = m_dialogVM.Positions;
					if( positions != null && positions.Count > 0 )
					{
						string strPosition = m_property.GetValue() as string;
						if( string.IsNullOrEmpty(strPosition) == false )
						{
							PositionComboboxItemViewModel pospos = positions.FirstOrDefault(
								p => string.Compare(strPosition, p.PartPosition) == 0 );
							if( pospos != null )
								return pospos;
						}
					}
				}
				return null;
			}
			set
			{
				if( m_property != null )
				{
					string strPosition = string.Empty;
					if( value != null )
						strPosition = value.PartPosition;

					// Clearing the selection writes nothing, and the callback runs only if
					// TryToSetValue accepts the value. Both notifications are raised in every
					// case, so bound controls re-read the current state.
					if( string.IsNullOrEmpty(strPosition) == false )
					{
						if( m_property.TryToSetValue(strPosition) )
						{
							if( m_OnValueChanged != null )
								m_OnValueChanged(value);
						}
					}
				}
				NotifyPropertyChanged(() => Value);
				NotifyPropertyChanged(() => IsValuesDifferent);
			}
		} 
		#endregion
		#region Конструктор
		public PilePosition_PropertyViewModel(Pile_EditDialogViewModel dialogVM,
			Multi_IMcDynamicProperties_Objects_Property prop, OnValueChanged onValueChanged)
			: base(onValueChanged, prop)
		{
			m_dialogVM = dialogVM;
		}
		#endregion
		#region Методы
		public override void Update(bool bUpdatePropertyModel = false)
		{
			base.Update(bUpdatePropertyModel);
			NotifyPropertyChanged(() => Value);

			return;
		}
		#endregion
		Pile_EditDialogViewModel m_dialogVM;
	} 
	#endregion
}
