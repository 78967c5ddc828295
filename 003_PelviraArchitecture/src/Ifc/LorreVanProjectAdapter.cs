/*
 * Turns an IMcIfcEntity into a tree node by looking up its IFC type name in the xBIM IFC2x3
 * metadata and testing that type against a fixed sequence of schema classes. The first class the
 * type is assignable to picks the node type. Names the metadata does not know, and types that
 * match none of the checks, become generic contained-object nodes. A project becomes a root node
 * with no parent.
 */
namespace Pelvira.Architecture.Ifc
{
    using System;
    using Xbim.Common.Metadata;

    internal class LorreVanProjectAdapter
    {
        /// <summary>
        /// Loaded on first use of IfcMetaData and kept for the adapter's lifetime.
        /// </summary>
        private ExpressMetaData _metadata = null;

        private ExpressMetaData IfcMetaData
        {
            get
            {
                // Built from the module that holds IfcProject, so only types from that IFC2x3
                // schema module can be resolved.
                if (_metadata == null)
                    _metadata = Xbim.Common.Metadata.ExpressMetaData.GetMetadata(typeof(Xbim.Ifc2x3.Kernel.IfcProject).Module);
                return _metadata;
            }
        }

        public IfcArchNodeBase Convert(IMcIfcEntity ifcObject, IfcArchNodeBase parent)
        {
            if (ifcObject == null)
                throw new ArgumentNullException("ifcObject");

            // The name is upper-cased before lookup, so "IfcWall" and "IFCWALL" resolve to the
            // same type.
            ExpressType ifcType = IfcMetaData.ExpressType(ifcObject.IfcType.ToUpperInvariant());
            // An unrecognised name falls back to a generic node instead of throwing.
            if (ifcType == null)
                return new IfcContainedObjectNode(ifcObject, parent);

            // IsAssignableFrom also matches subclasses, and the first hit wins, so check order
            // matters: IfcWallStandardCase, for example, derives from IfcWall and becomes an
            // IfcWallNode.
            if (typeof(Xbim.Ifc2x3.Kernel.IfcProject).IsAssignableFrom(ifcType.Type))
                return new IfcProjectNode(ifcObject);
            if (typeof(Xbim.Ifc2x3.ProductExtension.IfcSite).IsAssignableFrom(ifcType.Type))
                return new IfcSiteNode(ifcObject, parent);
            if (typeof(Xbim.Ifc2x3.ProductExtension.IfcBuilding).IsAssignableFrom(ifcType.Type))
                return new IfcBuildingNode(ifcObject, parent);
            if (typeof(Xbim.Ifc2x3.ProductExtension.IfcBuildingStorey).IsAssignableFrom(ifcType.Type))
                return new IfcStoreyNode(ifcObject, parent);
            if (typeof(Xbim.Ifc2x3.SharedBldgElements.IfcWall).IsAssignableFrom(ifcType.Type))
                return new IfcWallNode(ifcObject, parent);
            if (typeof(Xbim.Ifc2x3.SharedBldgElements.IfcWindow).IsAssignableFrom(ifcType.Type))
                return new IfcWindowNode(ifcObject, parent);
            if (typeof(Xbim.Ifc2x3.SharedBldgElements.IfcDoor).IsAssignableFrom(ifcType.Type))
                return new IfcDoorNode(ifcObject, parent);
            if (typeof(Xbim.Ifc2x3.SharedBldgElements.IfcColumn).IsAssignableFrom(ifcType.Type))
                return new IfcColumnNode(ifcObject, parent);
            if (typeof(Xbim.Ifc2x3.SharedBldgElements.IfcStair).IsAssignableFrom(ifcType.Type))
                return new IfcStairNode(ifcObject, parent);

            if (typeof(Xbim.Ifc2x3.SharedBldgElements.IfcSlab).IsAssignableFrom(ifcType.Type))
                return new IfcSlabNode(ifcObject, parent);

            if (typeof(Xbim.Ifc2x3.SharedBldgElements.IfcRoof).IsAssignableFrom(ifcType.Type))
                return new IfcRoofNode(ifcObject, parent);

            if (typeof(Xbim.Ifc2x3.ProductExtension.IfcSpace).IsAssignableFrom(ifcType.Type))
                return new IfcSpaceNode(ifcObject, parent);

            // Any known IFC type outside the checks above, for example an IfcBeam, lands here.
            return new IfcContainedObjectNode(ifcObject, parent);
        }
    }
}
