using System;

namespace Pelvira.Architecture.Controls
{
	/// <summary>
	/// Информация о выбранных объектах проемов в комбобоксе выбора проемов для осей
	/// </summary>
	public class OpeningsSelectedEventArgs : EventArgs
	{
		/// <summary>
		/// Выбранные идентификаторы объектов
		/// </summary>
		private McObjectId[] _openingIds;

		/// <summary>
		/// Выбранные идентификаторы объектов
		/// </summary>
		public McObjectId[] OpeningIds => _openingIds;

		/// <summary>
		/// Конструктор, инициализирующий выбранные идентификторы объектов проемов
		/// </summary>
		/// <param name="openingIds">Выбранные идентификаторы объектов</param>
		public OpeningsSelectedEventArgs(McObjectId[] openingIds)
		{
			// A null argument becomes an empty array, so OpeningIds is never null and handlers can
			// iterate it without a null check; a passed array is stored as is, not copied.
			_openingIds = openingIds != null ? openingIds : new McObjectId[0];
		}
	}
}
