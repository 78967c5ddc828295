using System.Windows.Forms;

namespace Pelvira.WinForms.Controls
{
	/// <summary>
	/// Разделитель 
	/// </summary>
	public class RichEditContextMenuSeparator : RichEditContextMenuElement
	{
		/// <summary>
		/// Получить пункт меню для построения на контекстном меню
		/// </summary>
		/// <returns></returns>
		public override ToolStripItem GetMenuItem()
		{
			// A new separator is made on every call, because a ToolStripItem can belong to only
			// one menu.
			ToolStripSeparator menuItem = new ToolStripSeparator();

			return menuItem;
		}
	}
}
