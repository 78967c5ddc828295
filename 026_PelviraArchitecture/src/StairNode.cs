/*
 * Describes a stair as a product node whose drawing entity is an McPTStair. It has no style
 * category and no bounding box.
 */
using System;

using Pelvira.Geometry;
using Pelvira.Architecture.Ifc;

using Pelvira.DatabaseServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
	/// <summary>Лестница</summary>
	internal class StairNode : ProductNodeBase
    {
        public StairNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }
        public StairNode(FloorPlanNodeBase node) : base(node)
        {
        }
		#region IMcObject
		/// <inheritdoc />
		public override StyleCategory StyleCategory
        {
            // This is StyleCategory.None.
            get { return StyleCategory.None; }
        }
		#endregion

		#region TransientMcObject
		/// <inheritdoc  cref="McObject()"/>
		public override McEntity CreateMcEntity()
        {
            return new McPTStair();
        }

        /// <inheritdoc  cref="IMcObject.GetType()"/>
        public override Type GetMcEntityType()
        {
            return typeof(McPTStair);
        }
		#endregion

		#region ProductNodeBase

		/// <inheritdoc />
		public override BoundBlock GetBoundBlock()
        {
            // There is no bounding box for a stair, so callers always get null.
            return null;
        }
		#endregion
	}
}
