/*
 * A node with no behaviour beyond ArchNodeBase, constructed only from a repository record.
 */
using Pelvira.DataNodes;
using Pelvira.DatabaseServices;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Nodes;

namespace Pelvira.Architecture
{
	internal class UnsupportedNode : ArchNodeBase
	{
		public UnsupportedNode(IHierarchycalRepository nodeRepository) 
            : base(nodeRepository)
        {
        }
	}
}
