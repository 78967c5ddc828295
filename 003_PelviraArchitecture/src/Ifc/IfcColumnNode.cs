/*
 * Column node: a contained IFC object node that only adds the column marker interface.
 */
namespace Pelvira.Architecture.Ifc
{
    internal class IfcColumnNode : IfcContainedObjectNode, IColumn, IArchNode
    {
        public IfcColumnNode(IMcIfcEntity value, IfcArchNodeBase parent)
            : base(value, parent)
        {
        }
    }
}
