/*
 * Holds one material group node per style category under a project and looks groups up by
 * category, scanning the stored children on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class MaterialsRootNode : ArchNodeBase
    {
        public MaterialsRootNode(ProjectNode parent)
            : base(parent)
        {
        }

        public MaterialsRootNode(INodeStorage nodeStorage)
            : base(nodeStorage)
        {
        }

        public IEnumerable<MaterialGroupNode> MaterialGroups
        {
            get { return GetChildren<MaterialGroupNode>(); }
        }

        public void AddMaterialGroup(StyleCategory category)
        {
            // A group is added only if none has this category, so repeated calls keep one group
            // per category.
            MaterialGroupNode exist = MaterialGroups.FirstOrDefault(group => group.Category == category);
            if (exist == null)
            {
                new MaterialGroupNode(this, category);
            }
        }

        public MaterialGroupNode GetMaterialGroup(StyleCategory category)
        {
            // Unlike AddMaterialGroup, this never creates a group; asking for a category that was
            // never added throws InvalidOperationException.
            MaterialGroupNode materialGroup = MaterialGroups.FirstOrDefault(group => group.Category == category);
            if (materialGroup == null)
            {
                throw new InvalidOperationException("Access to a previously not created category.");
            }

            return materialGroup;
        }
    }
}
