/*
 * Groups axes into a custom grid. An axis belongs to the grid when its ParentPosId equals the
 * grid's PosId. GetAxes scans every AxisNode on the grid's floor plan for that link and returns a
 * materialized list, so axes linked after the call are not included.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class CustomAxisGridNode : ProductNodeBase
    {
        #region Ctors

        public CustomAxisGridNode(Persistance.INodeStorage nodeStorage) : base(nodeStorage) { }

        public CustomAxisGridNode(FloorPlanNodeBase floorPlan)
            : base(floorPlan)
        {
        }

        #endregion

        #region Class members

        public IEnumerable<AxisNode> GetAxes()
        {
            return FloorPlan.GetProducts<AxisNode>()
                           .Where(possibleChild => Equals(possibleChild.ParentPosId, PosId))
                           .ToList();
        }

        
        public override StyleCategory StyleCategory
        {
            get { return StyleCategory.None; }
        }

        public override Pelvira.Geometry.BoundBlock GetBoundBlock()
        {
            return null;
        }

        #endregion
    }
}
