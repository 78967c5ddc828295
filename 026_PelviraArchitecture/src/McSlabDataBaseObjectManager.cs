/*
 * Database object manager for slabs, registered under a fixed class id. Creating a template only
 * stamps the element's data type as ObjSlab and returns success. The parent window is never used,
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
	/// McSlab Object Manager
	/// </summary>
	[McImplementation(_sClassId, "McSlab Object Manager", "McSlab Object Manager")]
	public class McSlabDataBaseObjectManager : McDataBaseObjectManagerBase
	{
		/// <summary>
		/// The one string feeds both the McImplementation attribute and _classId, so the registered
		/// id and TypeID always agree.
		/// </summary>
		private const string _sClassId = "5732F242-0BA0-4a3b-9AB3-9195549655B4";
		private static Guid _classId = new Guid(_sClassId);

		/// <summary>
		/// Constructor.
		/// </summary>
		public McSlabDataBaseObjectManager()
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
			element.DataType = DbDataTypes.ObjSlab;
			return hresult.s_Ok;
		}
	}
}
