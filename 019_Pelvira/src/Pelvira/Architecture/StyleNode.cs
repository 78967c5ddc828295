/*
 * Represents one style in a tree of styles, placed either under a style group or under a parent
 * style. Its category comes from the creating group or parent, or else from the nearest group
 * ancestor. Its style properties are exposed through a lazily built StylePropertyCollection.
 * FitsStyle compares those properties with a drawing entity through the category's adapter.
 * UpdateDependentObjects and Erase reach out to the project: the first refreshes loaded objects,
 * and the second detaches products before removing the style subtree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.ComponentModel;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class StyleNode : SyncedObjectNodeBase, IStyleCollection, IModelObject, IModelObjectWithProperties
    {
        /// <summary>
        /// A value of None means the category is taken from StyleGroup on first read and then kept.
        /// </summary>
        private StyleCategory _category;
        /// <summary>
        /// Created on the first access to StyleProperties and reused after that.
        /// </summary>
        private StylePropertyCollection _stylePropertyCollection;

        /// <summary>
        /// Defaults to true when absent. PrjNodeProperties lists this name, so it never shows up as
        /// a style property.
        /// </summary>
        internal const string _NeedPropertiesSetupPropertyName = "need_properties_setup";

        public StyleNode(INodeStorage nodeStorage)
            : base(nodeStorage)
        {
        }

        internal StyleNode(StyleGroupNode styleGroup)
            : base(styleGroup)
        {
            // The category is known right away here, so the template id below can be chosen before
            // any storage lookup.
            _category = styleGroup.Category;

            // если стиль одной из поддерживаемых категорий, сразу же записываем в свойства 
            // шаблонный id в состав свойств стиля
            if (_category == StyleCategory.Window)
            {
                StyleProperties.Add("template_id", 6126595229629365309L);
            }
            else if (_category == StyleCategory.Door)
            {
                StyleProperties.Add("template_id", 5343519621473453397L);
            }
            else if (_category == StyleCategory.Column)
            {
                StyleProperties.Add("template_id", 5796766914897301370L);
            }
        }

        public StyleNode(StyleNode parentStyle)
            : base(parentStyle)
        {
            // A derived style copies its parent's category when it is created.
            _category = parentStyle.Category;
        }

        public StyleGroupNode StyleGroup
        {
            // Searches ancestors starting at the parent. For a nested style this walks past the
            // parent styles up to the group.
            get { return NodeStorage.GetFirstAncestor<StyleGroupNode>(HierarchyAscendStartsWith.Parent); }
        }

        public StyleCategory Category
        {
            get
            {
                if (_category == StyleCategory.None)
                {
                    _category = StyleGroup.Category;
                }

                return _category;
            }
        }

        public StyleNode CreateStyle()
        {
            return new StyleNode(this);
        }

        public IEnumerable<StyleNode> ChildStyles
        {
            get
            {
                return GetChildren<StyleNode>();
            }
        }

        public StyleNode ParentStyle
        {
            get
            {
                return NodeStorage.GetFirstAncestor<StyleNode>(HierarchyAscendStartsWith.Parent);
            }
        }

        protected override string NamedNodeId
        {
            get { return "style"; }
        }

        public StylePropertyCollection StyleProperties
        {
            get
            {
                return _stylePropertyCollection ?? (_stylePropertyCollection = new StylePropertyCollection(this));
            }
        }

        public bool NeedPropertiesSetup
        {
            // When the property is missing, a style counts as still needing setup.
            get { return GetProperty(_NeedPropertiesSetupPropertyName, true); }
            set { SetProperty(_NeedPropertiesSetupPropertyName, value); }
        }

        /// <summary>
        /// Обновляет все объекты, зависящие от данного стиля: объекты чертежа всех вставок
        /// проектного узла, уже считанные в память, обновляются без чтения из базы.
        /// </summary>
        public void UpdateDependentObjects()
        {
            // Any storage other than McPrjNodeStorage makes this a no-op.
            var projectNode = (NodeStorage as McPrjNodeStorage)?.Node;
            if (projectNode == null)
                return;

            foreach (var insNode in projectNode.GetInsertions(true))
            {
                foreach (var objNode in insNode.GetObjects())
                {
                    var objEntity = objNode.GetObject(false);
                    if (objEntity != null)
                        objNode.UpdateObject(objEntity, true);
                }
            }
        }

        /// <summary>
        /// Проверяет, что dbEntity удовлетворяет этому стилю: each property that the category's
        /// adapter synchronizes (material layers aside) and the entity reports has the style's value.
        /// </summary>
        public bool FitsStyle(Pelvira.DatabaseServices.McDbEntity dbEntity)
        {
            var adapter = ArchitectureProjectAdapter.GetProductNodeAdapter(Category);
            // A category without an adapter never matches.
            if (adapter == null)
                return false;

            // Only properties the adapter synchronizes are compared, and material_layers_id is
            // left out. A property for which the entity returns null is skipped, so an entity with
            // no comparable values fits.
            var propertiesForSync = adapter.GetPropertiesArrangedForSynchronization(this);
            foreach (var styleProperty in StyleProperties)
            {
                if (!propertiesForSync.Contains(styleProperty.Name) || styleProperty.Name == "material_layers_id")
                    continue;

                object entityValue = adapter.GetEntityProperty(dbEntity, styleProperty.Name);
                if (entityValue != null)
                {
                    // Enum-typed style properties are stored as int (see WrapStyleProperty). An
                    // entity's enum is cast to int so that Equals compares like with like.
                    if (entityValue is Enum)
                        entityValue = (int)entityValue;
                    if (!PropertyValuesAreEqual(entityValue, styleProperty.GetValue()))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Doubles are compared with the tolerant FNE check, so tiny rounding differences count as
        /// equal.
        /// </summary>
        internal static bool PropertyValuesAreEqual(object leftVal, object rightVal)
        {
            // The tolerant check applies only when both values are doubles. For mixed types, such
            // as a boxed int 1 against a double 1.0, Equals returns false.
            if (rightVal is double && leftVal is double)
                return !Util.FNE((double)leftVal, (double)rightVal);
            return Equals(leftVal, rightVal);
        }

        public override string ToString()
        {
            return $"{Name} ID: {Id}";
        }

        public override void Erase()
        {
            // стираем ссылки, ведь объекты сами не стираются
            INodeStorage prjNodeStorage = Project?.NodeStorage;
            if (prjNodeStorage != null)
            {
                // Searches every product below the project, not just direct children, for
                // references to this style's Id.
                IEnumerable<ProductNodeBase> dependentProducts = (
                    from product in prjNodeStorage.GetChildren<ProductNodeBase>(true) where product.StyleId == Id select product);
                foreach (ProductNodeBase dependentProduct in dependentProducts)
                {
                    dependentProduct.StyleId = Guid.Empty;
                }
            }

            // Order matters. References are cleared first, then child styles are erased
            // recursively, and this node's storage is erased last.
            foreach (StyleNode childStyle in ChildStyles)
            {
                childStyle.Erase();
            }
            NodeStorage.Erase(false);
        }

        /// <summary>
        /// Names of node-level data. GetOwnProperty filters them out, so they are never wrapped as
        /// style properties.
        /// </summary>
        internal static string[] PrjNodeProperties = new[] { "Name", "IfcGlobalId", "IfcId", _NeedPropertiesSetupPropertyName };
    }
}
