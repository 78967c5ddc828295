/*
 * Maps an IFC entity to a typed view-model node according to its IFC type name, lowercased and
 * compared ordinally. Project, site, building, storey and space need an exact name match, while
 * the building-element kinds match by prefix. Every node except the project node receives the
 * given parent and this adapter. Any type not listed falls back to a contained-object node.
 */
using System;

namespace Pelvira.Ifc.IfcViewer
{
    internal class LorreVanProjectAdapter
    {
        public IfcNodeBase Convert(IMcIfcEntity ifcObject, IfcNodeBase parentNode)
        {
            if (ifcObject == null)
            {
                throw new ArgumentNullException(nameof(ifcObject));
            }
            // Lowercasing makes the match case-insensitive: "IfcBuildingStorey" becomes
            // "ifcbuildingstorey".
            var ifcType = ifcObject.IfcType.ToLowerInvariant();
            IfcNodeBase node = null;
            const StringComparison cmp = StringComparison.Ordinal;
            if (string.Equals(ifcType, "ifcproject", cmp))
            {
                // The project is a root, so parentNode is not passed for this type.
                node = new IfcProjectNode(ifcObject, this);
            }
            else if(string.Equals(ifcType, "ifcsite", cmp))
            {
                node = new IfcSiteNode(ifcObject, parentNode, this);
            }
            else if(string.Equals(ifcType, "ifcbuilding", cmp))
            {
                node = new IfcBuildingNode(ifcObject, parentNode, this);
            }
            else if(string.Equals(ifcType, "ifcbuildingstorey", cmp))
            {
                node = new IfcStoreyNode(ifcObject, parentNode, this);
            }
            else if (ifcType.StartsWith("ifcwall", cmp))
            {
                node = new IfcWallNode(ifcObject, parentNode, this);
            }
            else if (ifcType.StartsWith("ifcwindow", cmp))
            {
                node = new IfcWindowNode(ifcObject, parentNode, this);
            }
            else if (ifcType.StartsWith("ifcdoor", cmp))
            {
                node = new IfcDoorNode(ifcObject, parentNode, this);
            }
            else if (ifcType.StartsWith("ifccolumn", cmp))
            {
                node = new IfcColumnNode(ifcObject, parentNode, this);
            }
            else if (ifcType.StartsWith("ifcstair", cmp))
            {
                node = new IfcStairNode(ifcObject, parentNode, this);
            }
            else if (ifcType.StartsWith("ifcslab", cmp))
            {
                node = new IfcSlabNode(ifcObject, parentNode, this);
            }
            else if (ifcType.StartsWith("ifcroof", cmp))
            {
                node = new IfcRoofNode(ifcObject, parentNode, this);
            }
            else if (string.Equals(ifcType, "ifcspace", cmp))
            {
                node = new IfcSpaceNode(ifcObject, parentNode, this);
            }
            else
            {
                // Fallback for every other type, such as "ifcbeam" or "ifcfurnishingelement".
                node = new IfcContainedObjectNode(ifcObject, parentNode, this);
            }

            return node;
        }
    }
}
