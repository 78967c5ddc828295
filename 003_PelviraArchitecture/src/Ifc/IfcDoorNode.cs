/*
 * Door node: a contained IFC object node adding only the door interface.
 */
namespace Pelvira.Architecture.Ifc
{
    internal class IfcDoorNode : IfcContainedObjectNode, IDoor, IArchNode
    {
        public IfcDoorNode(IMcIfcEntity value, IfcArchNodeBase parent)
            : base(value, parent)
        {
        }
    }
}
