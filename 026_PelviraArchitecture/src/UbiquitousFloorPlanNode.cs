/*
 * A floor plan held by a building, where every floor plan on every storey of that building counts
 * as its dependent.
 */
using System.Collections.Generic;

using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class UbiquitousFloorPlanNode :
        FloorPlanNodeBase
    {
        #region  Initialize

        public UbiquitousFloorPlanNode(INodeStorage nodeStorage)
            :base(nodeStorage)
        { }

        public UbiquitousFloorPlanNode(BuildingNode buildingNode)
            : base(buildingNode)
        { }

        #endregion

        public override IEnumerable<FloorPlanNodeBase> GetDependentFloorPlans()
        {
            // The plans are gathered into a fresh list, so the caller gets a snapshot of the
            // storeys at call time.
            var result = new List<FloorPlanNodeBase>();

            foreach (var storey in Building.Storeys)
            {
                result.AddRange(storey.FloorPlans);
            }

            return result;
        }

    }
}
