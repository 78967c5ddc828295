/*
 * Plain slab: a SlabBaseNode with the Slab style category and a storey-synced SlabType. Contours,
 * axis, edges and embedded elements all come from SlabBaseNode.
 */
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class SlabNode : SlabBaseNode
    {
        public SlabNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        public SlabNode(FloorPlanNodeBase floorPlan) : base(floorPlan)
        {
        }
        
        public SlabType SlabType
        {
            get { return GetStoreySyncedProperty<SlabType>("SlabType"); }
            set { SetStoreySyncedProperty("SlabType", value); }
        }

        #region IArchObject
        public override StyleCategory StyleCategory
        {
            get { return StyleCategory.Slab; }
        }
        #endregion
    }
}
