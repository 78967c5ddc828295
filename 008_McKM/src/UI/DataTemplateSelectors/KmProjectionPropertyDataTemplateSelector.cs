using System;
using McKM.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace McKM.UI.DataTemplateSelectors;
/// <summary>
/// Класс для определения типа контрола преодставления свойства в таблице ORP
/// </summary>
public class KmProjectionPropertyDataTemplateSelector : DataTemplateSelector
{
	/// <summary>
	/// Шаблон редактора по умолчанию для типа List
	/// </summary>
	public DataTemplate? DefaultTemplate { get; set; }

	/// <summary>
	/// Шаблон редактора для типа Boolean
	/// </summary>
	public DataTemplate? BooleanTemplate { get; set; }

	/// <summary>
	/// Шаблон редактора для типа Enum
	/// </summary>
	public DataTemplate? ComboboxTemplate { get; set; }

	/// <summary>
	/// Шаблон редактора для типа List
	/// </summary>
	public DataTemplate? ListComboboxTemplate { get; set; }

	/// <summary>
	/// Order matters. A bool value gets its own editor before the enum check. A list with at least
	/// one name gets the list combobox. Anything else, including items of another type, gets the
	/// default template. EnumNamesList must not be null here.
	/// </summary>
	public override DataTemplate? SelectTemplate(object item, DependencyObject container)
	{
		if ( item is KmProjectionPropertyViewModel pvm )
		{
			if ( pvm.Value is bool)
			{
				return this.BooleanTemplate;
			}
			else if ( pvm.Value is Enum)
			{
				return this.ComboboxTemplate;
			}
			else if ( pvm.EnumNamesList.Count > 0)
			{
				return this.ListComboboxTemplate;
			}
		}
		return this.DefaultTemplate;                   
	}

} // KmProjectionPropertyDataTemplateSelector
