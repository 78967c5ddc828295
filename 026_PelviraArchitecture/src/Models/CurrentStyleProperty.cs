/*
 * Exposes a product node's style as an editable string property whose choices are the style names
 * in the product's style category. Each accessor opens a storage transaction on the owner. When
 * that transaction cannot be started, the accessor falls back to a read-only, null or empty
 * answer. Writes look up the chosen name in the project's style group for the category and apply
 * the matching style through the owner's database entity.
 */
using System.Collections;
using System.Linq;
using Pelvira.Architecture.ComponentModel;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.Models {
    internal class CurrentStyleProperty : ArchNodeMcDynamicProperty<ProductNodeBase> {
        /// <summary>
        /// Read once in the constructor, so SetValue and GetStandardValues use the category the
        /// product had when this property was created.
        /// </summary>
        readonly StyleCategory _category;

        public CurrentStyleProperty(ProductNodeBase product)
            : base(product, "style", Resources.ARStyle, typeof(string)) {
            _category = product.StyleCategory;
        }

        public override ExAttributesProperties ExtendedAtributes {
            get { return ExAttributesProperties.None; }
        }

        public override bool IsReadOnly {
            get {
                // Editable only while a read transaction opens and the owner has a database
                // entity; every other case reports read-only.
                using (var tr = NodeStorageTransaction.BeginWith(Owner, TransactionTypes.Read)) {
                    if (tr != null) {
                        return Owner.DbEntity == null;
                    }
                }
                return true;
            }
        }

        public override bool SetValue(object value) {
            using (var tr = NodeStorageTransaction.BeginWith(Owner, TransactionTypes.ReadWrite)) {
                if (tr != null) {
                    var project = Owner.Project;
                    if (project == null) {
                        return false;
                    }
                    var stylesRoot = project.StylesRoot.GetStyleGroup(_category);
                    // Takes the first style in the category group whose name equals the given
                    // string. A non-string value or an unmatched name leaves style null, and that
                    // null is still passed to SetStyle.
                    var style = new StyleHierarchyVisitor().Find(stylesRoot,
                        styleNode => styleNode.Name == value as string).FirstOrDefault();

                    var dbEntity = Owner.DbEntity;
                    if (dbEntity != null) {
                        using (var styled = new StyledObject(dbEntity, tr)) {
                            styled.SetStyle(style);
                            // True once SetStyle has run; false covers a transaction that does not
                            // open, a missing project or a missing database entity.
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public override object GetValue() {
            using (var tr = NodeStorageTransaction.BeginWith(Owner, TransactionTypes.Read)) {
                if (tr != null) {
                    return Owner.Style == null ? null : Owner.Style.Name;
                }
            }
            return null;
        }

        public override ICollection GetStandardValues() {
            using (var tr = NodeStorageTransaction.BeginWith(Owner, TransactionTypes.Read)) {
                if (tr != null) {
                    var project = Owner.Project;
                    if (project == null) {
                        // Without a project there is no style group to list, so an empty array is
                        // returned, the same as when no transaction opens.
                        return new string[] {};
                    }
                    var stylesRoot = project.StylesRoot.GetStyleGroup(_category);
                    return new StyleHierarchyVisitor()
                        .GetAllStyles(stylesRoot)
                        .Select(style => style.Name).ToList();
                }
            }
            return new string[] {};
        }

        public override McDynamicProperty.StandardValueTypeEnum GetStandardValueType() {
            return McDynamicProperty.StandardValueTypeEnum.Exclusive;
        }
    }
}
