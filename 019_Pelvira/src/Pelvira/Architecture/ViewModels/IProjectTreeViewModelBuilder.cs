using System.Collections.Generic;
using System.Windows.Media;

using Pelvira.Architecture.Models;
using Pelvira.Wpf.ViewModels;


namespace Pelvira.Architecture.ViewModels
{
	/// <summary> Обозначает интерфейс фабрики Vm-элементов дерева проектов </summary>
	/// <remarks> Предоставляет возможность строить модель представления дерева объектов по выбранной стратегии. В соответствии с решаемой задачей требуются различные стратегии. Например, стратегии отображения объектов синхронизируемых проектов можно считать отличной от стратегии представления объектов, редактируемого проекта</remarks>
	internal interface IProjectTreeViewModelBuilder
	{
		/// <summary> Строит коллекцию для корневого дерева проекта решения по выбранной стратегии </summary>
        IEnumerable<TreeNodeViewModel> BuildProjectTreeViewModel(IObservableSolutionNode solution, SolutionTreeViewModel creatingParent);

		/// <summary> Получает коллекцию дочерних объетов для родительского объекта vm </summary>
		IEnumerable<TreeNodeViewModel> GetChildren(IItemsSourceViewModel objectVm);

		/// <summary> Получает иконку по типу модели </summary>
		ImageSource GetImage(System.Type type);
	}
}
