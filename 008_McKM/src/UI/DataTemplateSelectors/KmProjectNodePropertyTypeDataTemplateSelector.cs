using Pelvira.Wpf.Controls.PropertyGrid;
using System.Windows;
using System.Windows.Controls;

namespace McKM.UI.DataTemplateSelectors;
/// <summary>
/// Класс для определения типа контрола преодставления свойства в таблице ORP
/// </summary>
public class KmProjectNodePropertyTypeDataTemplateSelector : DataTemplateSelector
{
	/// <summary>
	/// Шаблон редактора по умолчанию
	/// </summary>
	public DataTemplate? DefaultTemplate { get; set; }

	/// <summary>
	/// Шаблон редактора для свойства типа Boolean
	/// </summary>
	public DataTemplate? BooleanTemplate { get; set; }
		
	/// <summary>
	/// Only bolted-connection descriptors of type bool get the Boolean editor. Every other item,
	/// including non-PropertyItem ones, gets DefaultTemplate, which may itself be null.
	/// </summary>
	public override DataTemplate? SelectTemplate(object item, DependencyObject container)
	{
		// попробовать извлечь свойство
		if (item is PropertyItem pi )
		{
			KmMetaBoltedConnectionPropertyDescriptor? kmProjPD = pi.PropertyDescriptor as KmMetaBoltedConnectionPropertyDescriptor;
			if (kmProjPD != null )
			{
				if (kmProjPD.PropertyType == typeof(bool))
					return this.BooleanTemplate;
			}
		}
		return this.DefaultTemplate;
	}

} // KmProjectNodePropertyTypeDataTemplateSelector
