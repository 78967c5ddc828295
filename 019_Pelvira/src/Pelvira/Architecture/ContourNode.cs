/*
 * Defines a contour product that can be embedded in a slab, since it implements ISlabEmbeddedNode.
 * It has no style category and reports a null bounding box. Erase and CopyTo defer to
 * ProductNodeBase; CopyTo only casts the copied node back to ContourNode.
 */
using System;
using System.Collections.Generic;
using Pelvira.Architecture.Tools;
using Pelvira.Geometry;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class ContourNode : ProductNodeBase, ISlabEmbeddedNode
    {
        public ContourNode(Persistance.INodeStorage storage) : base(storage) { }

        public ContourNode(FloorPlanNodeBase floorPlan)
            : base(floorPlan)
        { }

        public override StyleCategory StyleCategory
        {
            get { return StyleCategory.None; }
        }

        public override Pelvira.Geometry.BoundBlock GetBoundBlock()
        {
            return null;
        }

        public override void Erase()
        {
            base.Erase();
        }

        public override ProductNodeBase CopyTo(FloorPlanNodeBase otherFloorPlan)
        {
            ContourNode copy = (ContourNode)base.CopyTo(otherFloorPlan);
            return copy;
        }
    }
}
