using System.Drawing;

namespace Renlelia.GUI.Forms
{
	/// <summary>
	/// Элемент выбора типа объекта в TypeTipTemplate с номером позиции для сортировки при создании меню
	/// </summary>
	public class TypeTipTemplate : TypeTipItem
	{
		public int Position { get; private set; }

		/// <summary>
		/// Position is fixed at construction and used only to order items when the menu is built.
		/// </summary>
		public TypeTipTemplate(Image image, string title, string description, string text, int position)
			: base(image, title, description, text)
		{
			Position = position;
		}
	}
}
