namespace Pelvira.Architecture.Ifc
{
    /// <summary>
    /// Wall node. Its children and name come from IfcContainedObjectNode.
    /// </summary>
    internal class IfcWallNode : IfcContainedObjectNode, IWall, IArchNode
    {
        public IfcWallNode(IMcIfcEntity value, IfcArchNodeBase parent)
            : base(value, parent)
        {
        }
    }
}
