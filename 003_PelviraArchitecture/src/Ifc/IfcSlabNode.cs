/*
 * Slab node: a contained IFC object node adding only the slab interface.
 */
namespace Pelvira.Architecture.Ifc
{
    internal class IfcSlabNode : IfcContainedObjectNode, ISlab, IArchNode
    {
        public IfcSlabNode(IMcIfcEntity value, IfcArchNodeBase parent)
            : base(value, parent)
        {
        }
    }
}
