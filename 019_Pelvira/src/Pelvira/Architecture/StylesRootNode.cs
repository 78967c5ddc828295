/*
 * Acts as the project's root for style groups and holds at most one StyleGroupNode per category. A
 * group must be added through AddStyleGroup before GetStyleGroup can find it.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class StylesRootNode : ArchNodeBase
    {
        public StylesRootNode(INodeStorage nodeStorage)
            : base(nodeStorage)
        {
        }

        public StylesRootNode(ProjectNode project)
            : base(project)
        {
        }

        public IEnumerable<StyleGroupNode> StyleGroups
        {
            get { return GetChildren<StyleGroupNode>(); }
        }

        public void AddStyleGroup(StyleCategory category)
        {
            // Safe to call repeatedly. The StyleGroupNode constructor attaches the new group to
            // this root, so its reference is not kept.
            StyleGroupNode existingGroup = StyleGroups.FirstOrDefault(group => group.Category == category);
            if (existingGroup == null)
            {
                new StyleGroupNode(this, category);
            }
        }

        public StyleGroupNode GetStyleGroup(StyleCategory category)
        {
            // None returns null without searching. Any other category with no group throws, which
            // makes AddStyleGroup a precondition.
            if (category == StyleCategory.None)
            {
                return null;
            }

            StyleGroupNode group = StyleGroups.FirstOrDefault(candidate => candidate.Category == category);
            if (group == null)
            {
                throw new System.InvalidOperationException("Access to a previously not created category.");
            }
            return group;
        }
    }
}
