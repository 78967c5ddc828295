/*
 * Roof node: a contained IFC object node adding only the roof interface.
 */
namespace Pelvira.Architecture.Ifc
{
    internal class IfcRoofNode : IfcContainedObjectNode, IRoof, IArchNode
    {
        public IfcRoofNode(IMcIfcEntity value, IfcArchNodeBase parent)
            : base(value, parent)
        {
        }
    }
}
