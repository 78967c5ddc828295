/*
 * Base for products made of material layers. Materials go through a new
 * MaterialsObjectProjectStorer over the node's storage on every get and set. The reversal flag is
 * building-synced through the position. Thickness is storey-synced under a name each subclass
 * supplies through GetEntityThicknessPropertyName, for example "Width" for walls.
 */
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal abstract class MaterialProductNode : ProductNodeBase, IMaterialLayersObject, IStyledMaterialObject
    {
        protected MaterialProductNode(Persistance.INodeStorage nodeStorage) : base(nodeStorage) { }
        protected MaterialProductNode(FloorPlanNodeBase floorPlan)
            : base(floorPlan)
        {
            
        }

        public MaterialLayerCollection Materials
        {
            get { return new MaterialsObjectProjectStorer(NodeStorage).Materials; }
            set { new MaterialsObjectProjectStorer(NodeStorage).Materials = value; }
        }

        public bool ComponentsAreReversed
        {
            get { return GetBuildingSyncedProperty("ComponentsAreReversed", false); }
            set { SetBuildingSyncedProperty("ComponentsAreReversed", value); }
        }

        public double Thickness
        {
            get { return GetStoreySyncedProperty<double>(GetEntityThicknessPropertyName()); }
            set { SetStoreySyncedProperty<double>(GetEntityThicknessPropertyName(), value); }
        }

        protected abstract string GetEntityThicknessPropertyName();

    }
}
