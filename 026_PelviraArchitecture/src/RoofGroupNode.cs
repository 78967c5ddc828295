/*
 * Groups the RoofNode products on the same floor plan whose ParentGroup equals this node. The
 * group has no drawing entity or bounds of its own. Erasing the group cascades to its roofs.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    /// <summary>
    ///     Узел группировки узлов кровли
    /// </summary>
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
            // Membership is decided with Equals against this node, and the result is copied to a
            // list.
            return FloorPlan.GetProducts<RoofNode>().Where(roof => Equals(roof.ParentGroup, this)).ToList();
        }

        public override StyleCategory StyleCategory
        {
            get { return StyleCategory.None; }
        }

        public override System.Type GetMcEntityType()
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

        /// <summary>
        ///     Удаляет группу вместе с входящими в неё узлами кровли
        /// </summary>
        public override void Erase()
        {
            // The roofs are collected into an array before the group is erased. Each one is then
            // erased in turn.
            var roofs = GetRoofs().ToArray();
            base.Erase();
            foreach (var roof in roofs)
            {
                roof.Erase();
            }
        }
    }
}
