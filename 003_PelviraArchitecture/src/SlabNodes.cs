/*
 * Defines the slab node and the roof nodes. Roofs belong to a RoofGroupNode, which has no entity
 * of its own, and a roof finds its group by resolving its parent position on the same storey plan.
 * A roof that gets a drawing object without a group creates a new group. Erasing the last roof of
 * a group erases the group, and erasing a group erases its roofs.
 */
using Pelvira.DataNodes;
using Pelvira.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Symbols;
using Pelvira.DatabaseServices;
using Pelvira.Architecture.Persistance;
using Renlelia.Types.Generics;

namespace Pelvira.Architecture
{
	internal class SlabNode : SlabBaseNode, ISlab, IArchNode
	{

        public SlabNode(Pelvira.Architecture.Persistance.IHierarchycalRepository nodeRepository)
            : base(nodeRepository)
        {
        }

        public SlabNode(FloorPlanNodeBase storeyPlan)
            : base(storeyPlan)
        {
        }

        #region Slab Common Properties

		public SlabType SlabType
        {
            get { return GetObjProperty<SlabType>("SlabType"); }
			set { SetObjProperty("SlabType", value); }
        }

        public override StoreyObjectCategory StyleCategory
        {
            get { return StoreyObjectCategory.Slab; }
        }
        #endregion

        #region ArchNodeBase

        public override McEntity CreateMcEntity()
		{
			return new McSlab();
		}

		public override Type GetMcEntityType()
		{
			return typeof(McSlab);
		}
		
		#endregion
	}

    internal class RoofGroupNode : StoreyObjectNode
    {
        public RoofGroupNode(Persistance.IHierarchycalRepository nodeRepository) 
            : base(nodeRepository)
        {
        }

        public RoofGroupNode(FloorPlanNodeBase floorPlan)
            : base(floorPlan)
        {
        }

        public IEnumerable<RoofNode> GetRoofs()
        {
            // Scans every roof on the storey plan and keeps those whose ParentGroup is this group.
            // ToList returns a snapshot of the result.
            return StoreyPlan.GetPlanObjects<RoofNode>()
                .Where(roof => object.Equals(roof.ParentGroup, this))
                .ToList();
        }

        /// <summary>
        /// A group has no style, entity type, entity or bound box, so all four members return null.
        /// </summary>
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

        public override void Erase()
        {
            // The array is a snapshot, so the loop does not depend on GetRoofs while roofs are
            // being erased.
            var roofs = GetRoofs().ToArray();
            base.Erase();
            foreach (var roof in roofs)
            {
                roof.Erase();
            }
        }
    }

    internal class RoofNode : SlabBaseNode, IRoof, IArchNode
    {

        public RoofNode(Pelvira.Architecture.Persistance.IHierarchycalRepository nodeRepository) 
            : base(nodeRepository)
        {
        }

        public RoofNode(FloorPlanNodeBase floorPlan)
            : base(floorPlan)
        {
        }

        public override StoreyObjectCategory StyleCategory
        {
            get { return StoreyObjectCategory.Roof; }
        }

        public RoofGroupNode ParentGroup
        {
            get
            {
                // The group is the node that the parent position resolves to on this roof's storey
                // plan. A missing parent position, or an instance that is not a group, gives null.
                var pp = Position.ParentPosition;
                if (pp != null)
                {
                    var instanceOnCurrentPlan = pp.GetInstanceOn(StoreyPlan);
                    return instanceOnCurrentPlan as RoofGroupNode;
                }
                return null;
            }
        }

        public override void Erase()
        {
            // The group is read before base.Erase. Once the roof is gone, the group is erased too
            // if it has no roofs left.
            var parentGroup = ParentGroup;

            base.Erase();

            if (parentGroup != null && !parentGroup.GetRoofs().Any())
            {
                parentGroup.Erase();
            }
        }

        public override void SetObject(McDbEntity dbEntity)
        {
            base.SetObject(dbEntity);

            // After the base stores the entity, a roof without a group gets a new RoofGroupNode on
            // the same plan and points to it through ParentPosId.
            var parentGroup = ParentGroup;
            if (parentGroup == null)
            {
                ParentPosId = new RoofGroupNode(StoreyPlan).PosId;
            }
        }

        #region ArchNodeBase

        public override McEntity CreateMcEntity()
		{
			return new McRoof();
		}

		public override Type GetMcEntityType()
		{
			return typeof(McRoof);
		}
		#endregion
	}
}
