/*
 * Groups roofs on a floor plan. Membership is not stored here; it is found by scanning the plan's
 * roofs for those whose ParentGroup is this node, and erasing the group also erases those roofs.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    internal class RoofGroupNode : ProductNodeBase
    {
        public RoofGroupNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        public RoofGroupNode(FloorPlanNodeBase floorPlan) : base(floorPlan)
        {
        }

        public IEnumerable<RoofNode> GetRoofs()
        {
            return FloorPlan.GetProducts<RoofNode>().Where(roof => Equals(roof.ParentGroup, this)).ToList();
        }
        
        #region IProduct
        public override StyleCategory StyleCategory
        {
            get { return StyleCategory.None; }
        }

        public override BoundBlock GetBoundBlock()
        {
            return null;
        }
        #endregion

        #region IErasableEntity
        public override void Erase()
        {
            // The member list is taken before base.Erase, so it is fixed before the group itself
            // is erased. Each RoofNode.Erase may in turn check this group for remaining roofs.
            var roofs = GetRoofs().ToArray();
            base.Erase();
            foreach (RoofNode roofNode in roofs)
            {
                roofNode.Erase();
            }
        }
        #endregion
    }
}
