using Pelvira.Wpf.Controls.PropertyGrid;
using System.Windows;
using System.Windows.Controls;

namespace McKM.UI.DataTemplateSelectors;
/// <summary>
/// Класс для определения типа контрола преодставления свойства в таблице ORP
/// </summary>
public class KmProjectNodePropertyDataTemplateSelector : DataTemplateSelector
{
	/// <summary>
	/// Шаблон редактора для заменяемого свойства
	/// </summary>
	public DataTemplate? OverridableTemplate { get; set; }
		
	/// <summary>
	/// Only bolted-connection descriptors that can be overridden get the special editor. Null lets
	/// the container use its default template.
	/// </summary>
	public override DataTemplate? SelectTemplate(object item, DependencyObject container)
	{
		// попробовать извлечь свойство
		if (item is PropertyItem pi )
		{
			KmMetaBoltedConnectionPropertyDescriptor? kmProjPD = pi.PropertyDescriptor as KmMetaBoltedConnectionPropertyDescriptor;
			if (kmProjPD != null && kmProjPD.CanBeOverriden)
				return this.OverridableTemplate;
		}
		return null;
	}

} // KmProjectNodePropertyDataTemplateSelector
