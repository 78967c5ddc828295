/*
 * Picks the button template for any non-null item shown in a FrameworkElement container, and the
 * separator template otherwise; the item's own type is never inspected.
 */
using McKM.ProjectManager.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace McKM.UI.DataTemplateSelectors;

public class ParamCodeCommands_DataTemplateSelector : DataTemplateSelector
{
	/// <summary>
	/// Разделитель
	/// </summary>
	public DataTemplate? SeparatorDataTemplate { get; set; }

	/// <summary>
	/// Кнопка
	/// </summary>
	public DataTemplate? CmdButtonWithChildrenDataTemplate { get; set; }

	public override DataTemplate? SelectTemplate(object item, DependencyObject container)
	{
		if (container is FrameworkElement && item != null)
		{
			return CmdButtonWithChildrenDataTemplate;
		}
		// Both null items and non-FrameworkElement containers end up here.
		return SeparatorDataTemplate;
	}

} // ParamCodeCommands_DataTemplateSelector
