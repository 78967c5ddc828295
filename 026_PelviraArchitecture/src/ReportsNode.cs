/*
 * A group node for reports, which can be enumerated to get its ReportNode children.
 */
using System.Collections;
using System.Collections.Generic;
using Pelvira.Architecture;
using Pelvira.Architecture.Ifc;

using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
	/// <summary>Группа спецификаций</summary>
	internal class ReportsNode :
        ArchNodeBase,
        IEnumerable<ReportNode>
    {
        public ReportsNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

		#region IEnumerable
		/// <inheritdoc />
		public IEnumerator<ReportNode> GetEnumerator()
        {
            // This yields the children of type ReportNode. The false argument is passed to
            // GetChildren unchanged.
            return GetChildren<ReportNode>(false).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator forwards to the typed one.
            return GetEnumerator();
        }
		#endregion
	}
}
