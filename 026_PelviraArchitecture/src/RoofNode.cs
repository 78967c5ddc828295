/*
 * Describes a roof as a slab node with its own drawing entity, McRoof, and style category. Each
 * roof belongs to a RoofGroupNode, found through its parent position on the same floor plan.
 * SetObject creates a group when none is found. Erase removes the group once its last roof is
 * gone.
 */
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture
{
    /// <summary>Представляет узел крыши. </summary>
    internal class RoofNode : SlabBaseNode
    {
        #region CreateMenuAction

        public RoofNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        public RoofNode(FloorPlanNodeBase floorPlan) : base(floorPlan)
        {
        }
        #endregion

        #region IMcObject

        /// <inheritdoc />
        public override StyleCategory StyleCategory
        {
            get { return StyleCategory.Roof; }
        }
        #endregion

        /// <summary> Возвращает родительскую группу. Если группа была удалена, то возвращает null </summary>
        public RoofGroupNode ParentGroup
        {
            get
            {
                var parentPosition = ParentPosition;
                // The result is null both when there is no parent position and when that position
                // has no RoofGroupNode on this floor plan.
                return parentPosition == null ? null : parentPosition.GetProductInstanceOn(FloorPlan) as RoofGroupNode;
            }
        }

        #region ProductNodeBase
        public override void Erase()
        {
            // The group is looked up before the base erase, so it is still known afterwards and
            // can be checked for remaining roofs.
            var parentGroup = ParentGroup;
            base.Erase();
            // A group that has no roofs left after this erase is erased as well.
            if (parentGroup != null && !parentGroup.GetRoofs().Any())
            {
                parentGroup.Erase();
            }
        }

        /// <inheritdoc />
        public override void SetObject(McDbEntity dbEntity)
        {
            // The base assignment runs first, so the group lookup below sees the node's current
            // state.
            base.SetObject(dbEntity);
            var parentGroup = ParentGroup;
            if (parentGroup == null)
            {
                // When no group resolves, a new RoofGroupNode is created on this floor plan and
                // linked as the parent through its PosId.
                ParentPosId = new RoofGroupNode(FloorPlan).PosId;
            }
        }

        #endregion
        #region TransientMcObject

        /// <inheritdoc  cref="McObject()"/>
        public override McEntity CreateMcEntity()
        {
            return new McRoof();
        }

        /// <inheritdoc  cref="IMcObject.GetType()"/>
        public override System.Type GetMcEntityType()
        {
            return typeof(McRoof);
        }
        #endregion
    }
}
