/*
 * A report node that can be loaded from storage or created under a ReportsNode group.
 */
using Pelvira.Architecture;
using Pelvira.Architecture.Ifc;

using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
	/// <summary>Спецификация</summary>
	internal class ReportNode : ArchNodeBase
    {
        public ReportNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        public ReportNode(ReportsNode node)
            : base(node)
        {
        }
    }
}
