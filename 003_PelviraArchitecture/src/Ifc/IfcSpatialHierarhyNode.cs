/*
 * Concrete nodes of the spatial structure. The project node has no parent and appends the file
 * name to its generated name. The generic spatial node and the site, building, storey and space
 * nodes add only marker interfaces, except that space nodes start hidden and leave their children
 * alone when their visibility changes.
 */
namespace Pelvira.Architecture.Ifc
{
    internal class IfcProjectNode : IfcSpatialHierarhyNodeBase, IProjectNode, IArchNodeWithProperties, IArchNode
    {
        public IfcProjectNode(IMcIfcEntity spatialHieraryObject)
            : base(spatialHieraryObject, null)
        {
        }

        /// <summary>
        /// Example: a base name Tower and a FileName attribute a.ifc give Tower ("a.ifc"); without
        /// a non-empty FileName the base name is returned unchanged.
        /// </summary>
        protected override string GenerateName()
        {
            string result = base.GenerateName();

            string fileName;
            if (TryGetNonEmptyAttributeValueString("FileName", out fileName))
                return string.Format("{0} (\"{1}\")", result, fileName);
            else
                return result;
        }
    }

    internal class IfcSpatialHierarhyNode : IfcSpatialHierarhyNodeBase
    {
        public IfcSpatialHierarhyNode(IMcIfcEntity spatialHieraryObject, IfcArchNodeBase parent)
            : base(spatialHieraryObject, parent)
        {
        }
    }

    internal class IfcSiteNode : IfcSpatialHierarhyNode, ISite, IProductContainer, IArchNodeWithProperties, IArchNode
    {
        public IfcSiteNode(IMcIfcEntity site, IfcArchNodeBase parent)
            : base(site, parent)
        {
        }
    }

    internal class IfcBuildingNode : IfcSpatialHierarhyNode, IBuilding, IProductContainer, IArchNodeWithProperties, IArchNode
    {
        public IfcBuildingNode(IMcIfcEntity building, IfcArchNodeBase parent)
            : base(building, parent)
        {
        }
    }

    internal class IfcStoreyNode : IfcSpatialHierarhyNode, IStorey, IProductContainer, IArchNodeWithProperties, IArchNode
    {
        public IfcStoreyNode(IMcIfcEntity storey, IfcArchNodeBase parent)
            : base(storey, parent)
        {
        }
    }

    internal class IfcSpaceNode : IfcSpatialHierarhyNode, ISpace, IProductContainer, IArchNodeWithProperties, IArchNode
    {
        public IfcSpaceNode(IMcIfcEntity value, IfcArchNodeBase parent)
            : base(value, parent)
        {
            // Overrides the visibility that the base constructor copied from the entity, so every
            // space node starts hidden.
            Visible = false;
        }

        /// <summary>
        /// Left empty, so changing a space's visibility does nothing to its children at this step.
        /// </summary>
        protected override void SetChildrenVisibilityCore(bool value)
        {
        }
    }
}
