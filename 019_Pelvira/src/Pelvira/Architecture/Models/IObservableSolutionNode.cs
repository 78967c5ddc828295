using System.Collections.Generic;
using System.Collections.Specialized;


namespace Pelvira.Architecture.Models
{
	/// <summary> Предоставляет коллекцию проектов как модель для построения дерева объектов </summary>
	internal interface IObservableSolutionNode : IModelObject, INotifyCollectionChanged
	{
		/// <summary>Считывает перечислитель по проектам данного решения</summary>
		IEnumerable<IProjectNode> Projects { get; }


		/// <summary>
		/// Project set changes here are what the tree view observes.
		/// </summary>
		void AddProjects(IEnumerable<IProjectNode> projects);

		void RemoveProject(IProjectNode project);

		void ClearProjects();


		/// <summary> Добавляет все объекты (полученные контейнером) и реагирует на оповещения об их добавлении от контейнера </summary>
		void AddObjects(IContainer contrainer, IEnumerable<System.Guid> addedObjects);

		/// <summary> Обрабатывает события удаления объектов из контейнера </summary>
		void RemoveObjects(IEnumerable<System.Guid> addedObjects);

		/// <summary> Обрабатывает события изменения объектов из контейнера </summary>
		void UpdateObjects(McObjectId[] changedObjects);
	}
}
