using System.Collections.Generic;
using Pelvira.Projects;

// Stand-in for the host's filter of the element database (McDBElementFilterCtrl) behind
// McNetDBElementFilterCtrl: its technical filters are read from an XML file and one is chosen by
// index; the console host has no element database, so a filter finds no elements. Compiled into
// the core.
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

		/// <summary>The elements the chosen filter lets through (none in the console host).</summary>
		public List<McPrjNode> getAll(bool bRecursive)
		{
			return new List<McPrjNode>();
		}
	}
}
