/*
 * A root node whose direct children are style groups, one per category when groups are added
 * through AddStyleGroup. Both lookups scan the direct children for a matching category.
 * GetStyleGroup expects the group for a category to have been added already.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Корневая нода для стилей
    /// </summary>
    internal class StylesRootNode : ArchNodeBase
    {
        public StylesRootNode(INodeStorage nodeStorage)
            : base(nodeStorage) { }

        public StylesRootNode(ProjectNode project)
            : base(project) { }

        public IEnumerable<StyleGroupNode> StyleGroups
        {
            get { return this.GetChildren<StyleGroupNode>(false); }
        }

        /// <summary>Добавление группы стилей</summary>
        public void AddStyleGroup(StyleCategory category)
        {
            // A category that already has a group is skipped, so calling this twice with the same
            // category still leaves one group. The new node is not kept here; it is only passed
            // this root as its parent.
            if (this.StyleGroups.FirstOrDefault(group => group.Category == category) == null)
                new StyleGroupNode(this, category);
        }

        public StyleGroupNode GetStyleGroup(StyleCategory category)
        {
            // No category has no group and yields null instead of throwing.
            if (category == StyleCategory.None)
                return null;

            var res = this.StyleGroups.FirstOrDefault(group => group.Category == category);

            // Any category other than None that never went through AddStyleGroup ends up here and
            // throws.
            if (res == null)
                throw new InvalidOperationException("Access to a previously not created category.");

            return res;
        }
    }
}
