namespace Pelvira.Architecture.Ifc
{
    /// <summary>
    /// Stair node. Its children and name come from IfcContainedObjectNode.
    /// </summary>
    internal class IfcStairNode : IfcContainedObjectNode, IStair, IArchNode
    {
        public IfcStairNode(IMcIfcEntity value, IfcArchNodeBase parent)
            : base(value, parent)
        {
        }
    }
}
