/*
 * Groups all styles of one category under the styles root. The category is persisted as a string
 * node property under "category" and cached in a field. When the field is still None, the first
 * read loads it from storage. New top-level styles are created as children of this node.
 */
using Pelvira.Architecture.Persistance;
using System.Collections.Generic;

namespace Pelvira.Architecture
{
    internal class StyleGroupNode : ArchNodeBase, IStyleCollection, IModelObject
    {
        private const string CategoryPropertyKey = "category";

        /// <summary>
        /// A value of None means "not read yet", so the getter goes back to storage.
        /// </summary>
        private StyleCategory _category = StyleCategory.None;

        public StyleGroupNode(INodeStorage nodeStorage)
            : base(nodeStorage)
        {
        }

        public StyleGroupNode(StylesRootNode stylesRoot, StyleCategory category)
            : base(stylesRoot)
        {
            Category = category;
        }

        public IEnumerable<StyleNode> ChildStyles
        {
            get { return GetChildren<StyleNode>(); }
        }

        public StyleNode CreateStyle()
        {
            // The StyleNode constructor also sets the category-specific template id.
            return new StyleNode(this);
        }

        public StyleGroupNode StyleGroup
        {
            get { return this; }
        }

        public StyleCategory Category
        {
            get
            {
                // If the stored string is unknown, the result stays None, and storage is read
                // again on every access.
                if (_category == StyleCategory.None)
                {
                    string categoryString = GetProperty<string>(CategoryPropertyKey);
                    _category = StyleCategoryTools.From(categoryString);
                }
                return _category;
            }
            internal set
            {
                // The value is written to storage before the cache is updated. A category with no
                // registered string stores null.
                SetProperty(CategoryPropertyKey, StyleCategoryTools.AsString(value));
                _category = value;
            }
        }

        public override string ToString()
        {
            return $"{StyleCategoryTools.AsString(Category)}";
        }
    }
}
