/*
 * Node for a stair on a floor plan. It draws as an McPTStair, has no style category and reports no
 * bound box.
 */
using Pelvira.DataNodes;
using System;
using Pelvira.Architecture.Designers;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;
using Pelvira.CustomEntities;
using Pelvira.DataServices;
using Pelvira.Architecture.Nodes;

namespace Pelvira.Architecture
{
	internal class StairNode : StoreyObjectNode, IArchNodeWithProperties, IArchNode
    {
        public StairNode(IHierarchycalRepository nodeRepository) 
            : base(nodeRepository)
        {
        }

        public StairNode(FloorPlanNodeBase node)
            : base(node)
        {
        }

        public override StoreyObjectCategory StyleCategory
        {
            get { return null; }
        }

		#region ArchNodeBase

		public override McEntity CreateMcEntity()
		{
			return new McPTStair();
		}

		public override Type GetMcEntityType()
		{
			return typeof(McPTStair);
		}

	    #endregion

        #region IBoundedObject Members

        public override BoundBlock GetBoundBlock()
        {
            // No contours or sizes are stored here to derive extents from, and null is returned.
            return null;
        }

        #endregion
    }
}
