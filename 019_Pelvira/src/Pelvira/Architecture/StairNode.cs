/*
 * Stair product node with no data of its own. Its style category is None, and GetBoundBlock
 * returns null, so it contributes no bounds.
 */
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class StairNode : ProductNodeBase
    {
        public StairNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        public StairNode(FloorPlanNodeBase node) : base(node)
        {
        }

        public override StyleCategory StyleCategory
        {
            get { return StyleCategory.None; }
        }

        public override Pelvira.Geometry.BoundBlock GetBoundBlock()
        {
            return null;
        }
    }
}
