/*
 * Node for an IFC entity contained in a spatial element; its constructor appends one node per
 * child entity, each converted by a new adapter with this node as parent.
 */
using System.Linq;

namespace Pelvira.Architecture.Ifc
{
    internal class IfcContainedObjectNode : IfcArchNode
    {
        public IfcContainedObjectNode(IMcIfcEntity containedObject, IfcArchNodeBase parent)
            : base(containedObject, parent)
        {
            var adapter = new LorreVanProjectAdapter();
            _Children.InsertRange(_Children.Count, IfcObject.GetChildren().Select(n => adapter.Convert(n, this)));
        }
    }
}
