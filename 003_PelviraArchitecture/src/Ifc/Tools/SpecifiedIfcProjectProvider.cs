using System.Collections.Generic;

namespace Pelvira.Architecture.Ifc.Tools
{
	#region class SpecifiedIfcProjectProvider

	/// <summary>
	/// Функциональный объект, возвращающий заданные Ifc-проекты.
	/// </summary>
	internal class SpecifiedIfcProjectProvider : IObjectProvider<IEnumerable<IProjectNode>>
	{
		#region private fields

		/// <summary>
		/// Held by reference and returned unchanged, so a lazy sequence is enumerated by the
		/// caller, possibly more than once.
		/// </summary>
		private readonly IEnumerable<IProjectNode> _projects;

		#endregion

		#region ctor&dtor

		/// <summary>
		/// Создает экземпляр класса SpecifiedIfcProjectProvider
		/// (только свойство _projects)
		/// </summary>
		public SpecifiedIfcProjectProvider(IEnumerable<IProjectNode> projects)
		{
			_projects = projects;
		}
		#endregion

		#region public methods

		/// <summary>
		/// Возвращает проекты, специфицированные в конструкторе.
		/// </summary>
		/// <returns>проекты</returns>
		public IEnumerable<IProjectNode> GetObject()
		{
			// May be null if null was passed to the constructor.
			return _projects;
		}
		#endregion
	}

	#endregion
}
