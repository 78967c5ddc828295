/*
 * Groups axes without drawing anything itself: GetMcEntityType, CreateMcEntity and GetBoundBlock
 * all return null. Its axes are the AxisNode products on the same floor plan whose ParentPosId
 * equals this node's PosId.
 */
using Pelvira.DatabaseServices;
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    /// <summary>
    ///     Узел пользовательской сетки осей, объединяющий дочерние узлы осей
    /// </summary>
    internal class CustomAxisGridNode : ProductNodeBase
    {
        public CustomAxisGridNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        public CustomAxisGridNode(FloorPlanNodeBase floorPlan) : base(floorPlan)
        {
        }

        public IEnumerable<AxisNode> GetAxes()
        {
            // The result is copied with ToList, so later changes to the floor plan do not alter
            // the returned sequence.
            return
                FloorPlan.GetProducts<AxisNode>()
                    .Where(possibleChild => Equals(possibleChild.ParentPosId, PosId))
                    .ToList();
        }

        #region Overrides

        public override StyleCategory StyleCategory
        {
            get { return StyleCategory.None; }
        }

        public override Type GetMcEntityType()
        {
            return null;
        }

        public override McEntity CreateMcEntity()
        {
            return null;
        }

        public override Pelvira.Geometry.BoundBlock GetBoundBlock()
        {
            return null;
        }

        #endregion
    }
}
