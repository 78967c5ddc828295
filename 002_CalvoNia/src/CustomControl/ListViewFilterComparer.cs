/*
 * Orders ListViewItem objects by comparing their text in the owning ListViewFiltered's SortColumn.
 * The comparison itself goes through that control's CompareData with its SortType, and the result
 * is negated when SortOrder is false.
 */
using System.Collections;
using System.Windows.Forms;

namespace CalvoNia.CustomControl
{
	internal class ListViewFilterComparer : IComparer
	{
		#region Интерфейс IComparer members
		public int Compare(object o1, object o2)
		{
			int iRet = 0;
			if(o1 != null && o2 != null && m_ctrlListview != null)
			{
				string szLeft = m_ctrlListview.ItemText((ListViewItem)o1, m_ctrlListview.SortColumn);
				string szRight = m_ctrlListview.ItemText((ListViewItem)o2, m_ctrlListview.SortColumn);
				iRet = m_ctrlListview.CompareData(szLeft, szRight, m_ctrlListview.SortType, false);
			}
			// Example: CompareData returns 1 and SortOrder is false, so Compare returns -1. When
			// either item is null the result stays 0 whatever the order.
			return m_ctrlListview.SortOrder ? iRet : -iRet;
		}
		#endregion Интерфейс IComparer members


		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="listview">Ссылка на ListViewFiltered</param>
		public ListViewFilterComparer(ListViewFiltered listview)
		{
			m_ctrlListview = listview;
		}

		private readonly ListViewFiltered m_ctrlListview = null;
	}
}
