/*
 * Roof slab that can belong to a RoofGroupNode through its parent position. Erasing the last roof
 * of a group also erases the group.
 */
using System.Linq;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class RoofNode : SlabBaseNode
    {
        public RoofNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        public RoofNode(FloorPlanNodeBase floorPlan) : base(floorPlan)
        {
        }


        #region IArchObject
        public override StyleCategory StyleCategory
        {
            get { return StyleCategory.Roof; }
        }
        #endregion

        public RoofGroupNode ParentGroup
        {
            get
            {
                var parentPosition = ParentPosition;
                if (parentPosition != null)
                {
                    return parentPosition.GetProductInstanceOn(FloorPlan) as RoofGroupNode;
                }
                return null;
            }
        }

        #region IErasableEntity
        public override void Erase()
        {
            // The group is looked up before base.Erase. Afterwards it is erased only if GetRoofs
            // returns nothing, so a group that still has another roof stays.
            var group = ParentGroup;
            base.Erase();
            if (group != null && !group.GetRoofs().Any())
            {
                group.Erase();
            }
        }
        #endregion
    }
}
