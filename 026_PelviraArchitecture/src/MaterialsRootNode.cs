/*
 * Root under a project holding the material groups, one per StyleCategory. AddMaterialGroup
 * creates a group only if its category is absent, while GetMaterialGroup requires the group to
 * exist already.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;
namespace Pelvira.Architecture
{
    /// <summary>
    /// Корневой узел каталогов слоистых материалов.
    /// </summary>
    internal class MaterialsRootNode : ArchNodeBase
    {
        #region ArchSolutionNode implementation
        public MaterialsRootNode(ProjectNode parent)
            : base(parent)
        {
        }

        public MaterialsRootNode(INodeStorage nodeStorage)
            : base(nodeStorage)
        {
        }
        #endregion

        #region Properties

        public IEnumerable<MaterialGroupNode> MaterialGroups
        {
            // Not cached, so storage is queried again on every enumeration.
            get { return GetChildren<MaterialGroupNode>(false); }
        }
        #endregion

        public void AddMaterialGroup(StyleCategory category)
        {
            if (MaterialGroups.FirstOrDefault(group => group.Category == category) == null)
            {
                // The new node is kept because its constructor registers it in this node's
                // storage.
                new MaterialGroupNode(this, category);
            }
        }

        public MaterialGroupNode GetMaterialGroup(StyleCategory category)
        {
            var group = MaterialGroups.FirstOrDefault(mg => mg.Category == category);
            if (group == null)
            {
                // A missing category throws rather than being created.
                throw new InvalidOperationException("Access to a previously not created category.");
            }
            return group;
        }
    }
}
