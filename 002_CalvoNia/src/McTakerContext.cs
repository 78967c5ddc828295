using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Pelvira;
using Pelvira.AplicationServices;

namespace CalvoNia
{
	/// <summary>
	/// Контекст отбора свойств объектов.
	/// </summary>
	class McTakerContext
	{
		/// <summary>
		/// The fields are internal so that code in this assembly fills and reads the context
		/// directly.
		/// </summary>
		internal PropertyDescriptor m_propDescrClient = null;
		/// <summary>
		/// Each object ID maps to the list of dynamic properties taken from that object.
		/// </summary>
		internal Dictionary<McObjectId, List<McDynamicProperty>> m_mapId2TakeSourceProps = new Dictionary<McObjectId, List<McDynamicProperty>>();
		internal Dictionary<McObjectId, List<McDynamicProperty>> m_mapId2VolatileProps = new Dictionary<McObjectId, List<McDynamicProperty>>();

		//Списки передающих систем свойств на фоне которых нужно поискать свойства удовлетворяющие определенным условиям.
		//Если список пуст - искать нужно на фоне всех свойств.
		internal Dictionary<String, String> m_mapNamesSys2Dysplay = new Dictionary<string, string>();
		internal List<String> m_listResultSysNames = new List<String>();
		internal List<String> m_listDysplayNames = new List<String>();
	}
}
