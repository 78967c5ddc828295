using System;
using System.Collections.Generic;

namespace Pelvira.Architecture.Tools
{
	#region abstract class TreeNode

	/// <summary>
	/// Представляет узел дерева, имеющий тип Т (телепорт -- условное название, не является названием реализованного класса).
	/// </summary>
	/// <typeparam name="T">Тип объекта узла дерева</typeparam>
	abstract class TreeNode<T>
	{
		/// <summary>
		/// Set once in the constructor; derived nodes walk the tree through it.
		/// </summary>
		protected readonly T _Entity;

		/// <summary>
		/// Возвращает родительский объект, для объекта Object.
		/// </summary>
		public abstract TreeNode<T> Parent { get; }

		/// <summary>
		/// Возвращает список объектов-потомков, для объекта Object.
		/// </summary>
		/// <returns></returns>
		public abstract IEnumerable<TreeNode<T>> GetChildren();

		/// <summary>
		/// неявное преобразование телепорта, в объект эквивалентного типа
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static implicit operator T(TreeNode<T> obj)
		{
			// A null node converts to the type's default value instead of throwing.
			if (obj == null)
			{
				return default(T);
			}
			return obj.Object;
		}

		/// <summary>
		/// Создает телепорт
		/// </summary>
		/// <param name="entity">Объект.</param>
		protected TreeNode(T entity)
		{
			_Entity = entity;
		}

		/// <summary>
		/// Возвращает объект.
		/// </summary>
		public T Object { get { return _Entity; } }


		/// <summary>
		/// Ищет самого верхнего предка текущего объекта в непрерывной цепочке предков, соответствующих условию предиката.
		/// </summary>
		/// <param name="predicate">Проверяемый предикат.</param>
		/// <returns>Найденный предок или null -- если родитель не соответствует условию предиката.</returns>
		public TreeNode<T> FindTopmostAncestor(Predicate<T> predicate)
		{
			TreeNode<T> result = null;
			// Stops at the first parent that fails the predicate, so only an unbroken chain of
			// matches directly above this node counts.
			for (TreeNode<T> parent = Parent; parent != null && predicate(parent.Object); parent = parent.Parent)
			{
				result = parent;
			}
			return result;
		}

		/// <summary>
		/// Ищет самого верхнего предка (или сам текущий объект) в непрерывной цепочке, соответствующей условию предиката.
		/// </summary>
		/// <param name="predicate">Проверяемый предикат.</param>
		/// <returns>Найденный объект или null -- если текущий объект не соответствует условию предиката.</returns>
		public TreeNode<T> FindTopmostAncestorOrSelf(Predicate<T> predicate)
		{
			// When this node matches but its parent does not, the node itself is returned; when it
			// does not match, null, whatever its ancestors are.
			return predicate(Object) ? FindTopmostAncestor(predicate) ?? this : null;
		}

		/// <summary>
		/// Поиск первого объекта в данной ветви (текущий объект и его потомки), удовлетворяющего специфицированному предикату.
		/// </summary>
		/// <param name="predicate">Предикат для проверки объекта на соответствие условию поиска в дереве</param>
		/// <returns>Первый найденный объект или null при отсутствии такового.</returns>
		public TreeNode<T> FindFirstChildOrSelf(Predicate<T> predicate)
		{
			// A null predicate yields null instead of throwing.
			if (predicate == null)
			{
				return null;
			}

			if (predicate(Object))
			{
				return this;
			}

			// Depth-first in child order, so a match deeper in an earlier child wins over a later
			// direct child.
			foreach (TreeNode<T> childNode in GetChildren())
			{
				TreeNode<T> result = childNode.FindFirstChildOrSelf(predicate);
				if (result != null)
				{
					return result;
				}
			}

			return null;
		}

		/// <summary>
		/// Выполнение заданного действия для текущего объекта и всех его потомков.
		/// </summary>
		/// <param name="action">Действие.</param>
		public void ForEachNodeInBranchAndSelf(Action<T> action)
		{
			if (action == null)
			{
				return;
			}

			// Pre-order: a node is handled before its children; child lists are fetched after the
			// action, so changes it makes to them are seen.
			action(Object);
			foreach (TreeNode<T> childNode in GetChildren())
			{
				childNode.ForEachNodeInBranchAndSelf(action);
			}
		}
	}
	#endregion
}
