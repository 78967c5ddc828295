/*
 * Sits above the projects and enumerates its ProjectNode children on each read. It also exposes
 * its first property name localizer child, or null when there is none.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class SolutionNode : ArchNodeBase
    {
        public SolutionNode(INodeStorage nodeStorage) 
            : base(nodeStorage)
        {
        }

        internal PropertyNameLocalizerNode PropertyNamesLocalizer
        {
            get { return GetChildren<PropertyNameLocalizerNode>().FirstOrDefault(); }
        }

        #region Projects

        public IEnumerable<ProjectNode> Projects
        {
            get { return GetChildren<ProjectNode>(); }
        }

        #endregion
    }
}
