/*
 * Gives nodes access to the ProjectNode they belong to by walking up the hierarchy. The walk
 * starts at the node itself, so that node counts if it is a ProjectNode.
 */
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
    internal abstract class ProjectArchNodeBase : ArchNodeBase
    {
        protected ProjectArchNodeBase(IHierarchycalRepository nodeRepository) : base(nodeRepository)
        {
        }

        protected ProjectArchNodeBase(ArchNodeBase parent) : base(parent)
        {
        }

        public ProjectNode Project
        {
            get { return NodeRepository.GetFirstAncestor<ProjectNode>(HierarchyAscendStartsWith.Self); }
        }
    }
}
