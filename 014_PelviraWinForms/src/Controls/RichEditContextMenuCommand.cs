using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Pelvira.Text;

namespace Pelvira.WinForms.Controls
{
	/// <summary>
	/// Обычный пункт меню контекстного меню
	/// </summary>
	public class RichEditContextMenuCommand : RichEditContextMenuElement
	{
		/// <summary>
		/// Текст пункта меню
		/// </summary>
		public string MenuItemText { get; set; }
		/// <summary>
		/// Действие при выборе пункта меню
		/// </summary>
		public Action Command { get; set; }
		/// <summary>
		/// Элементы подменю
		/// </summary>
		public List<RichEditContextMenuElement> SubMenuElements { get; set; }

		/// <summary>
		/// Создать обычный пункт меню контекстного меню
		/// </summary>
		/// <param name="itemText">Текст пункта меню</param>
		/// <param name="command">Действие при выборе пункта меню</param>
		/// <param name="subElems">Элементы подменю</param>
		public RichEditContextMenuCommand(string itemText, Action command, List<RichEditContextMenuElement> subElems)
		{
			// The submenu list is stored by reference, so later changes to it show up in items
			// built afterwards.
			MenuItemText = itemText;
			Command = command;
			SubMenuElements = subElems;
		}

		/// <summary>
		/// Получить пункт меню для построения на контекстном меню
		/// </summary>
		/// <returns></returns>
		public override ToolStripItem GetMenuItem()
		{
			ToolStripMenuItem itemMenu = new ToolStripMenuItem();
			itemMenu.Text = MenuItemText;
			// A click with no command set does nothing.
			itemMenu.Click += (s, e) => { if (Command != null) Command.Invoke(); };
			// A null submenu list gives a plain item; each element builds its own item, so nested
			// submenus and separators can be mixed.
			if (this.SubMenuElements != null)
			{
				for (int i = 0; i < SubMenuElements.Count; i++)
				{
					var subMenuItem = SubMenuElements[i].GetMenuItem();
					itemMenu.DropDownItems.Add(subMenuItem);
				}
			}

			return itemMenu;
		}
	}
}
