/*
 * Exposes a storey object's style as a string property. Reading returns the current style's name.
 * The standard values list the names of every style in the object's category, nested ones
 * included. Setting a name looks it up in that hierarchy and applies it through StyledObject. Each
 * member opens a repository transaction with the owner and returns a fallback (read-only, null,
 * false or an empty array) when that transaction cannot begin.
 */
using System.Linq;

namespace Pelvira.Architecture
{
    using System;
    using System.Collections;

    using Persistance;
    using Properties;

    class CurrentStyleProperty : ArchNodeMcDynamicProperty<StoreyObjectNode>
    {
        private readonly StoreyObjectCategory _category;

        public CurrentStyleProperty(StoreyObjectNode obj) 
            : base(obj, "style", Resources.ARStyle, typeof(string))
        {
            // The category is captured once here. Later lookups use this value, not the owner's
            // current StyleCategory.
            this._category = obj.StyleCategory;
        }

        public override ExAttributesProperties ExtendedAtributes
        {
            get { return ExAttributesProperties.None; }
        }

        /// <summary>
        /// Editable only while a transaction can begin and the owner has a database entity.
        /// </summary>
        public override bool IsReadOnly
        {
            get
            {
                using (var tr = RepositoryTransaction.BeginWith(Owner, TransactionTypes.Read))
                {
                    if (tr != null)
                    {
                        return Owner.DbEntity == null;
                    }
                }
                return true;
            }
        }

        public override bool SetValue(object value)
        {
            using (var tr = RepositoryTransaction.BeginWith(Owner, TransactionTypes.ReadWrite))
            {
                if (tr != null)
                {
                    var proj = Owner.Project;
                    if( proj == null)
                        return false;

                    // Searches the category's style tree. The first style in the depth-first order
                    // produced by StyleHierarhyVisitor whose name equals the value wins. If none
                    // matches, style is null and is passed to SetStyle as is.
                    var stylesCol = proj.StyleManager.Groups[_category];
                    var hierarhyVisitor = new StyleHierarhyVisitor();
                    var style = hierarhyVisitor.Find(stylesCol, s => s.Name == (value as string)).FirstOrDefault();

                    // Without a database entity nothing is styled, and the method returns false.
                    if (Owner.DbEntity != null)
                    {
                        using (var styledObject = new StyledObject(Owner.DbEntity, tr))
                        {
                            styledObject.SetStyle(style);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Null when the owner has no style or the transaction cannot begin.
        /// </summary>
        public override object GetValue()
        {
            using (var tr = RepositoryTransaction.BeginWith(Owner, TransactionTypes.Read))
            {
                if (tr != null)
                {
                    var style = Owner.Style;
                    return style != null ? style.Name : null;
                }
            }

            return null;
        }

        public override ICollection GetStandardValues()
        {
            using (var tr = RepositoryTransaction.BeginWith(Owner, TransactionTypes.Read))
            {
                if (tr != null)
                {
                    var proj = Owner.Project;
                    if (proj == null)
                        return new string[0];

                    var stylesCol = proj.StyleManager.Groups[_category];
                    var hierarhyVisitor = new StyleHierarhyVisitor();
                    // Names come in the visitor's depth-first order, and a name can appear more
                    // than once if styles share it.
                    return hierarhyVisitor.GetAllStyles(stylesCol).Select(s => s.Name).ToList();
                }
            }
            
            return new string[0];
        }

        public override StandardValueTypeEnum GetStandardValueType()
        {
            return StandardValueTypeEnum.Standard;
        }
    }

    /// <summary>
    /// Walks a style collection tree depth-first, recursing into each style as a collection itself.
    /// </summary>
    class StyleHierarhyVisitor
    {
        public System.Collections.Generic.IEnumerable<StyleNode> GetAllStyles(IStyleCollection root)
        {
            return Find(root, s => true);
        }

        /// <summary>
        /// Pre-order. Each style is tested before its descendants. For example, root styles A (with
        /// child A1) and B give A, A1, B.
        /// </summary>
        public System.Collections.Generic.IEnumerable<StyleNode> Find(IStyleCollection root, Predicate<StyleNode> predicate)
        {
            var collection = new System.Collections.Generic.List<StyleNode>();

            foreach (var style in root.Styles)
            {
                if (predicate(style))
                    collection.Add(style);

                collection.AddRange(Find(style, predicate));
            }

            return collection;
        }
    }
}
