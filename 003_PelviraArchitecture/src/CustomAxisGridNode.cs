/*
 * Groups the axes of a storey plan. GetAxes scans the plan's axis nodes, keeps those whose parent
 * position is this grid's position, and returns them as a list built at call time. The grid has no
 * style category, no entity type and no bounding block, and CreateMcEntity returns null, so base
 * PlaceOnDrawing returns false unless the grid is already placed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;

namespace Pelvira.Architecture
{
    internal class CustomAxisGridNode : StoreyObjectNode
    {
        public CustomAxisGridNode(IHierarchycalRepository nodeRepository)
            : base(nodeRepository)
        {
        }

        public CustomAxisGridNode(FloorPlanNodeBase storeyPlan) : base(storeyPlan)
        {
        }

        public IEnumerable<AxisNode> GetAxes()
        {
            return StoreyPlan.GetPlanObjects<AxisNode>()
                .Where(possibleChild => Equals(possibleChild.ParentPosId, PosId))
                .ToList();
        }

        public override StoreyObjectCategory StyleCategory
        {
            get { return null; }
        }
        public override Type GetMcEntityType()
        {
            return null;
        }

        public override McEntity CreateMcEntity()
        {
            return null;
        }
        public override BoundBlock GetBoundBlock()
        {
            return null;
        }
    }
}
