using System.Collections.Generic;
using System.Linq;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Symbols;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Groups style nodes by their style category.
    /// </summary>
    class StyleGroupNode : ArchNodeBase, IStyleCollection
    {
        #region constants

        private const string CategoryPropertyKey = "category";
        #endregion

        /// <summary>
        /// Zero means "not loaded yet"; the Category getter reads the persisted string lazily the
        /// first time it finds zero.
        /// </summary>
        private StyleCategory _category;

        public StyleGroupNode(INodeStorage nodeStorage)
            : base(nodeStorage)
        {
        }

        /// <summary>
        /// This c-tor creates a fresh group node and is supposed save an empty node to the database.
        /// </summary>
        /// <param name="stylesRoot"></param>
        /// <param name="category"></param>
        public StyleGroupNode(StylesRootNode stylesRoot, StyleCategory category)
            : base(stylesRoot)
        {
            Category = category;
        }

        public IEnumerable<StyleNode> ChildStyles
        {
            get
            {
                return GetChildren<StyleNode>(false);
            }
        }

        public StyleNode CreateStyle()
        {
            return new StyleNode(this);
        }

        #region IStyleGroup Members

        public StyleGroupNode StyleGroup
        {
            get { return this; }
        }

        public StyleCategory Category
        {
            get
            {
                // If the persisted string does not map to a category, the value stays zero, so
                // every later read retries the lookup and logs the message again.
                if (_category == 0)
                {
                    var persistedCategory = GetProperty<string>(CategoryPropertyKey);
                    _category = StyleCategoryTools.From(persistedCategory);
                    if (_category == 0)
                        McContext.DebugOutputMessage(string.Format("Invalid style category {0} was persisted for a style group. Expected one of {1}.", persistedCategory, typeof (StyleCategory).Name));
                }
                return _category;
            }
            internal set
            {
                // The property is persisted before the cache field is updated, so the cache only
                // holds a value that has been handed to storage.
                SetProperty(CategoryPropertyKey, StyleCategoryTools.AsString(value));
                _category = value;
            }
        }

        #endregion

        /// <summary>
        /// McAEC asks the styles dialog for the next default name every time a style is created via GUI.
        /// Pelvira asks for the type name under the cursor first.
        /// Our behaviour emulates the one of pelvira:
        /// If there is no type name (e.g. because the cursor is not over a type name line) one must provide null.
        /// </summary>
        /// <param name="typeNameProvider">This Model Object property is not used when nul is returned.</param>
        public string GetNextDefaultName(McEntityTypeNameProvider typeNameProvider)
        {
            // A null provider means there is no type name to base a default on, so no default name
            // is proposed.
            if (typeNameProvider == null)
                return null;

            var typeName = typeNameProvider.GetLocalizedTypeName(StyleCategoryTools.GetMcEntityType(Category));
            var allStyleNames = new List<string>();
            // Names are collected from all descendant styles, not only direct children, so a
            // proposed name does not clash with any nested style.
            foreach (var styleNode in GetChildren<StyleNode>(true))
            {
                var styleName = styleNode.Name;
                allStyleNames.Add(styleName);
            }

            // Numbering starts at 1 and takes the first unused number, so gaps are reused: with
            // "Wall 1" and "Wall 3" present, "Wall 2" is returned.
            int nextFreeNumber = 0;
            string name;
            do
            {
                nextFreeNumber++;
                name = string.Format("{0} {1}", typeName, nextFreeNumber);
            }
            while (allStyleNames.Contains(name));

            return name;
        }

        public override string ToString()
        {
            return string.Format("{0}",StyleCategoryTools.AsString(Category));
        }
    }
}
