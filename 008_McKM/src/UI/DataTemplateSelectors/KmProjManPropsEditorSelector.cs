using Pelvira.Wpf.Controls.PropertyGrid;
using System.Windows;
using System.Windows.Controls;

namespace McKM.UI.DataTemplateSelectors;
/// <summary>
/// Cеректор для редактора свойств KmProjMan
/// </summary>
public class KmProjManPropsEditorSelector : DataTemplateSelector
{
		
	/// <summary>
	/// Шаблон редактора свойства Boolean
	/// </summary>
	public DataTemplate? BooleanTemplate { get; set; }

	/// <summary>
	/// The choice depends on the property type of any PropertyItem. When BooleanTemplate is unset,
	/// null is returned so the grid's default editor is used.
	/// </summary>
	public override DataTemplate? SelectTemplate(object item, DependencyObject container)
	{
		// попробовать извлечь свойство
		if (item is PropertyItem pitem )
		{
			// здесь мы работаем по типу свойства, а не по свойству
			if (pitem.PropertyType == typeof(bool))
			{
				// Boolean
				if (this.BooleanTemplate != null)
					return this.BooleanTemplate;
			}
		}
		// вернуть стандартный
		return null;
	}

} // KmProjManPropsEditorSelector
