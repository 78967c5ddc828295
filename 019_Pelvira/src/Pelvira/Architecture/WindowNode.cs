/*
 * Window placed in a wall. Apart from its Window style category and a fixed DefaultTemplateId,
 * everything comes from WallObjectNode and TemplatedProductNodeBase.
 */
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class WindowNode : WallObjectNode
    {
        public WindowNode (FloorPlanNodeBase floorPlan) : base(floorPlan)
        {
        }

        public WindowNode (INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        public static long DefaultTemplateId { get { return 6126595229629365309L; } }
        
        public sealed override StyleCategory StyleCategory
        {
            get { return StyleCategory.Window; }
        }
    }
}
