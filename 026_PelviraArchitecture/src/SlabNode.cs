/*
 * A concrete slab that adds a storey-synced SlabType, reports the Slab style category, and is
 * created on the drawing as an McSlab.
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

        /// <summary>
        /// The slab type is kept per storey, while the outline and angles inherited from
        /// SlabBaseNode are building-synced.
        /// </summary>
        public SlabType SlabType
        {
            get { return GetStoreySyncedProperty<SlabType>("SlabType"); }
            set { SetStoreySyncedProperty("SlabType", value); }
        }

        public override StyleCategory StyleCategory
        {
            get { return StyleCategory.Slab; }
        }

        public override Pelvira.DatabaseServices.McEntity CreateMcEntity()
        {
            return new McSlab();
        }

        public override System.Type GetMcEntityType()
        {
            return typeof(McSlab);
        }
    }
}
