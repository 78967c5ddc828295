/*
 * Declares what a standard-item selection dialog provides: loading content from an element id and
 * parameter code, its selection rules, and the filter's selected entry.
 */
using System.Windows;
using System.Windows.Forms.Integration;

using McKM.UI.Views;
using McKM.UI.ViewModels;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;

namespace McKM.UI.ViewModels
{
	/// <summary> Интерфейс диалога выбора стандартных изделий (таблица движков) </summary>
	public interface IDBElementsDialog
	{
		void SetContentStdItem(long elemID, string strParamCode);
		KmObject.SelRules Rules { get; }
		dbElementViewModel SelectedStdPartInFilter { get; set; }
	}
}
