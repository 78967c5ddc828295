/*
 * The constructor splits the entity's children into spatial ones (site, building, storey) and all
 * others. Each spatial child is converted to its own node, and null results are dropped. The other
 * children are grouped by IFC type under one group node per type, named after that type. Spatial
 * nodes are appended first, then the groups.
 */
using System.Linq;

namespace Pelvira.Architecture.Ifc
{
    internal abstract class IfcSpatialHierarhyNodeBase : IfcArchNode, IProductContainer, IArchNodeWithProperties, IArchNode
    {
        protected IfcSpatialHierarhyNodeBase(IMcIfcEntity spatialHieraryObject, IfcArchNodeBase parent)
            : base(spatialHieraryObject, parent)
        {
            var adapter = new LorreVanProjectAdapter();
            var childrenObjects = IfcObject.GetChildren().ToArray();
            var mcSpatialHieraryChildren = childrenObjects
                .Where(c => string.Equals(c.IfcType, "IfcSite") || string.Equals(c.IfcType, "IfcBuilding") || string.Equals(c.IfcType, "IfcBuildingStorey"))
                .ToArray();

            var nonSpatialChildren = childrenObjects
                .Where(c => !mcSpatialHieraryChildren.Contains(c))
                .ToArray();

            var mcSpatialHieraryNodes = mcSpatialHieraryChildren
                .Select(n => adapter.Convert(n, this))
                .Where(c => c != null)
                .ToArray();

            var powerSimulationNodes = nonSpatialChildren
                .GroupBy(c => c.IfcType)
                .Select(g => new IfcProductGroupNode(g, this) { Name = g.Key })
                .ToArray();

            _Children.InsertRange(_Children.Count, mcSpatialHieraryNodes);
            _Children.InsertRange(_Children.Count, powerSimulationNodes);
        }
    }
}
