/*
 * Database object manager for roofs, registered under a fixed class id. Creating a template only
 * stamps the element's data type as ObjRoof and returns success. The parent window is never used,
 * and TypeID exposes the same id as a parsed Guid.
 */
using System;
using DataServices = Pelvira.DataServices;
using System.Windows.Forms;
using Pelvira.Runtime;
using Pelvira.DataServices;

namespace Pelvira.Architecture
{
	/// <summary>
	/// McRoof Data Base Object Manager
	/// </summary>
	[McImplementation(_sClassId, "McRoof Data Base Object Manager",
		"McRoof Data Base Object Manager")]
	public class McRoofDataBaseObjectManager : McDataBaseObjectManagerBase
	{
		/// <summary>
		/// The one string feeds both the McImplementation attribute and _classId, so the registered
		/// id and TypeID cannot drift apart.
		/// </summary>
		private const string _sClassId = "75B260AC-C319-4418-B30B-ACA38DEE6478";
		private static Guid _classId = new Guid(_sClassId);

		/// <summary>
		/// Constructor.
		/// </summary>
		public McRoofDataBaseObjectManager()
		{
		}

		//************** Свойства ****************

		/// <summary>
		/// Идентификатор реализации внешнего менеджера
		/// </summary>
		public static Guid TypeID
		{
			get { return _classId; }
		}

		//************** Методы ****************

		public override hresult CreateTemplate(Element element, IWin32Window parentForm)
		{
			element.DataType = DbDataTypes.ObjRoof;
			return hresult.s_Ok;
		}
	}
}
