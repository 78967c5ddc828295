/*
 * Holds report nodes. ReportsNode is a container whose enumeration yields its ReportNode children,
 * and a ReportNode can be constructed either from its repository record or from a ReportsNode
 * parent.
 */
using Pelvira.DatabaseServices;
using Pelvira.DataNodes;
using System.Collections.Generic;
using System.Collections;
using Pelvira.ObjectInspector;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Nodes;

namespace Pelvira.Architecture
{
	internal class ReportsNode: ArchNodeBase, IArchNodeWithProperties, IEnumerable<ReportNode>
    {
        public ReportsNode(IHierarchycalRepository nodeRepository) : base(nodeRepository)
        {
        }

        #region IEnumerable<ReportNode> Members

        public IEnumerator<ReportNode> GetEnumerator()
        {
            // Each enumeration calls GetChildren again, passing false, and yields only the
            // children of type ReportNode.
            return this.GetChildren<ReportNode>(false).GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator delegates to the generic one.
            return GetEnumerator();
        }

        #endregion
    }

	internal class ReportNode : ArchNodeBase, IArchNodeWithProperties
    {
        public ReportNode(IHierarchycalRepository nodeRepository) 
            : base(nodeRepository)
        {
        }

        public ReportNode(ReportsNode node)
            : base(node) 
        {
        }
    }
}
