/*
 * Event data that carries a CategoryIndex built from the category name and enabled flag given to
 * the constructor.
 */
using System;
using Renlelia.GUI.Controls.McsPropertyGrid.Secondary;

namespace Renlelia.GUI.Controls.McsPropertyGrid.Base
{
	public class CategoryEventArgs : EventArgs
	{
		private CategoryIndex _categoryIndex;

		public CategoryIndex CategoryIndex
		{
			get { return _categoryIndex; }
		}

		public CategoryEventArgs(string name, bool isEnabled)
		{
			_categoryIndex = new CategoryIndex(name, isEnabled);	
		}
	}
}
