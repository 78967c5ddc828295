/*
 * Shared base for products built from material layers. Materials are read and written through a
 * new MaterialsObjectProjectStorer over the node's storage on every access. ComponentsAreReversed
 * is building-synced and defaults to false. Thickness is storey-synced under a key that each
 * subclass supplies through GetEntityThicknessPropertyName.
 */
using System;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    /// <summary>
    ///     Базовый узел продукта, состоящего из слоёв материалов
    /// </summary>
    internal abstract class MaterialProductNode : ProductNodeBase, IMaterialLayersObject, IStyledMaterialObject
    {
        protected MaterialProductNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        protected MaterialProductNode(FloorPlanNodeBase floorPlan) : base(floorPlan)
        {
        }

        #region IMaterialLayersObject (implementation)

        public MaterialLayerCollectionBase Materials
        {
            // A storer is created for each get and set, so the node itself holds no copy of the
            // layers.
            get { return new MaterialsObjectProjectStorer(NodeStorage).Materials; }
            set { new MaterialsObjectProjectStorer(NodeStorage).Materials = value; }
        }

        #endregion

        #region Properties

        public bool ComponentsAreReversed
        {
            get { return GetBuildingSyncedProperty("ComponentsAreReversed", false); }
            set { SetBuildingSyncedProperty("ComponentsAreReversed", value); }
        }

        public double Thickness
        {
            get { return GetStoreySyncedProperty<double>(GetEntityThicknessPropertyName()); }
            set { SetStoreySyncedProperty(GetEntityThicknessPropertyName(), value); }
        }

        /// <summary>
        /// Slab nodes return "Thickness" here and wall nodes return "Width", so Thickness maps onto
        /// different stored keys.
        /// </summary>
        protected abstract String GetEntityThicknessPropertyName();

        #endregion
    }
}
