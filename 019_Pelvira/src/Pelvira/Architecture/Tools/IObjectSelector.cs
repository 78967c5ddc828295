namespace Pelvira.Architecture.Tools
{
	/// <summary> Обозначает интерфейс селектора объектов </summary>
	/// <remarks> Отвечает за выделение объекта по его идентификатору </remarks>
	internal interface IObjectSelector
	{
		/// <summary> Выделяет объект по его идентификатору </summary>
		void SelectObject(McObjectId someEntityId);
	}
}
