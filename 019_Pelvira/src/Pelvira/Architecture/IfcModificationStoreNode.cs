/*
 * A project child node that holds no values of its own; the project creates it on request.
 */
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class IfcModificationStoreNode : ArchNodeBase
    {
        public IfcModificationStoreNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        public IfcModificationStoreNode(ProjectNode project) : base(project)
        {
        }
    }
}
