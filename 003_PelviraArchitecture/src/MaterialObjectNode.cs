/*
 * Base for plan objects made of material layers. Thickness is an object property whose name each
 * subclass supplies through GetEntityThicknessPropertyName. The reversed-components flag is stored
 * on the position node and defaults to false. Materials are read and written through a
 * MaterialsObjectProjectStorer built on this node's repository.
 */
using Pelvira.Architecture.Persistance;
using Multicad.CustomNamespace;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
    internal abstract class MaterialObjectNode : StoreyObjectNode, IMaterialLayersObject, IStyledMaterialObject
    {
        protected abstract string GetEntityThicknessPropertyName();


        protected MaterialObjectNode(IHierarchycalRepository nodeRepository)
            : base(nodeRepository)
        {
        }

        protected MaterialObjectNode(FloorPlanNodeBase floorPlan)
            : base(floorPlan)
        {
        }

        public MaterialLayerCollectionBase Materials
        {
            // Each access goes through a new storer on NodeRepository, and the node itself holds
            // no material collection.
            get { return new MaterialsObjectProjectStorer(NodeRepository).Materials; }
            set { new MaterialsObjectProjectStorer(NodeRepository).Materials = value; }
        }

        public bool ComponentsAreReversed
        {
            get { return GetPosObjProperty<bool>("ComponentsAreReversed", false); }
            set { SetPosObjProperty("ComponentsAreReversed", value); }
        }
        public double Thickness
        {
            get { return GetObjProperty<double>(GetEntityThicknessPropertyName()); }
            set { SetObjProperty(GetEntityThicknessPropertyName(), value); }
        }
    }
}
