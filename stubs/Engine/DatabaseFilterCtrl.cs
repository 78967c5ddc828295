// Stand-in for the host's filter of the element database (McDBElementFilterCtrl) behind
// McNetDBElementFilterCtrl: the native side that read the technical filters from an XML file,
// hosted the filter control (INetDbCtl), read the data service's elements for it and took the
// user's choice. The console host has no element database: a filter finds no elements, and the
// control's reports are answered no. Compiled into the core.
using System.Collections.Generic;
using Pelvira.Projects;

namespace Pelvira.DataServices
{
	public partial class McNetDBElementFilterCtrl
	{
		/// <summary>A filter of its own (released with it when bOwn).</summary>
		public unsafe McNetDBElementFilterCtrl(bool bOwn)
		{
			m_pNative = null;
			m_bAddRef = bOwn;
		}

		/// <summary>Reads the technical filters from an XML file: false when there is no such file.</summary>
		public bool InitFromXMLFile(string path)
		{
			return System.IO.File.Exists(path);
		}

		/// <summary>Chooses the technical filter (the product that the control shows).</summary>
		public void SetTechIndex(int techIndex)
		{
		}

		/// <summary>The elements the chosen filter lets through (none in the console host).</summary>
		public List<McPrjNode> getAll(bool bRecursive)
		{
			return new List<McPrjNode>();
		}

		/// <summary>The filter changed: the host counts the elements again (there are none here).</summary>
		public void Recalculate()
		{
		}

		/// <summary>
		/// A report or question of the control: the elements chosen (their count), a button
		/// pressed, or whether a button is shown (CallbackModeEnum). The answer is no.
		/// </summary>
		public bool CallBack(int code, string text, string kind)
		{
			return false;
		}
	}
}
