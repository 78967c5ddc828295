/*
 * Converts an entity to a project node only when its IFC type is "ifcproject" in any letter case.
 * A null entity or any other type gives null.
 */
using Pelvira.Architecture;

namespace Pelvira.Ifc.IfcViewer.Tools
{
    internal class McIfcEntityToIProjectNodeSafeConverter : Pelvira.Architecture.IConverter<IMcIfcEntity, IProjectNode>
    {
        private LorreVanProjectAdapter _converter = new LorreVanProjectAdapter();

        public IProjectNode Convert(IMcIfcEntity mcIfcEntity)
        {
            if (mcIfcEntity != null && "ifcproject" == mcIfcEntity.IfcType.ToLowerInvariant())
            {
                // No parent is passed because a project node is a root.
                return _converter.Convert(mcIfcEntity, null) as IProjectNode;
            }
            return null;
        }
    }
}
