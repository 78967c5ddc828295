/*
 * A spatial hierarchy node that passes its entity, parent and adapter to its base class.
 */
using Pelvira.Architecture;

namespace Pelvira.Ifc.IfcViewer
{
    class IfcSpatialHierarhyNode : IfcSpatialHierarhyNodeBase
    {
		public IfcSpatialHierarhyNode(IMcIfcEntity spatialHieraryObject, IfcArchNodeBase parent, LorreVanProjectAdapter adapter) : base(spatialHieraryObject, parent, adapter)
		{
        }
    }
}
