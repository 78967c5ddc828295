/*
 * Adds to the storage-backed node base a lookup of the ProjectNode the node belongs to, searching
 * ancestors in storage from the node itself upward.
 */
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    abstract class ProjectArchNodeBase : ArchNodeBase
    {
        protected ProjectArchNodeBase(INodeStorage nodeStorage)
            : base(nodeStorage)
        {
        }

        protected ProjectArchNodeBase(ArchNodeBase parent)
            : base(parent)
        {
        }

        public ProjectNode Project
        {
            get { return NodeStorage.GetFirstAncestor<ProjectNode>(HierarchyAscendStartsWith.Self); }
        }
    }
}
