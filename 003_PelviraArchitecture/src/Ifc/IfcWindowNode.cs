namespace Pelvira.Architecture.Ifc
{
    /// <summary>
    /// Window node. Its children and name come from IfcContainedObjectNode.
    /// </summary>
    internal class IfcWindowNode : IfcContainedObjectNode, IWindow, IArchNode
    {
        public IfcWindowNode(IMcIfcEntity value, IfcArchNodeBase parent)
            : base(value, parent)
        {
        }
    }
}
