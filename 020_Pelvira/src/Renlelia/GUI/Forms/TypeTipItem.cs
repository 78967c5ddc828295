/*
 * Holds one entry with an image, title and text fixed at construction, plus description, comment
 * and tag that callers may change later.
 */
using System.Drawing;

namespace Renlelia.GUI.Forms
{
	/// <summary>
	/// Элемент выбора типа объекта в TypeTipTemplate
	/// </summary>
	public class TypeTipItem
	{
		public Image Image { get; private set; }
		public string Title { get; private set; }
		public string Text { get; private set; }
		public string Description { get; set; }
		public string Comment { get; set; }
		public object Tag { get; set; }

		public TypeTipItem(Image image, string title, string description, string text)
		{
			Image = image;
			Title = title;
			Description = description;
			Text = text;
		}

		/// <summary>
		/// Uses one string for both Title and Text, for entries whose title and text are the same.
		/// </summary>
		public TypeTipItem(Image image, string titleAndText, string description)
		{
			Image = image;
			Title = titleAndText;
			Description = description;
			Text = titleAndText;
		}
	}
}
