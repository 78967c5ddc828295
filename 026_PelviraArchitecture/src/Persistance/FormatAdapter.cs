/*
 * Reads and writes McFormat origin, size, orientation and scale for a FloorBorderNode. After each
 * entity-to-node update it copies the frame's origin, shifted by the node's displacement, into the
 * node's floor plan. Only the origin goes through GetTfm() on write and its inverse on read; size,
 * orientation and scale are copied unchanged.
 */
using Pelvira.Symbols;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.Persistance
{
    /// <summary>
    /// Maps sheet frame node properties (origin, size, orientation, scale) to a McFormat entity.
    /// </summary>
    internal class FormatAdapter : ProductNodeAdapterBase
    {
        public FormatAdapter(FloorBorderNode node)
            : base(node)
        {
        }

        protected override bool SetObjectProperty(McEntity entity, string propertyName, object nodeValue)
        {
            if (entity is McFormat format)
            {
                switch (propertyName)
                {
                    case "Origin":
                        if (nodeValue is Point3d point)
                        {
                            var tfm = GetTfm();
                            point = point.TransformBy(tfm);
                            format.Origin = point;
                        }
                        return true;
                    case "Format":
                        // If TryCastValue fails, the frame keeps its current size.
                        if (TryCastValue(nodeValue, out McFormat.FormatSize size))
                        {
                            format.Format = size;
                        }
                        return true;
                    case "Orientation":
                        // "Orientation" is stored as a bool, and true means horizontal.
                        if (nodeValue is bool horiz)
                        {
                            format.Horizontal = horiz;
                        }
                        return true;
                    case "Scale":
                        if (nodeValue is double scale)
                        {
                            // Scale is kept on the underlying DbEntity rather than on McFormat
                            // itself.
                            format.DbEntity.Scale = scale;
                        }
                        return true;
                }
            }
            return base.SetObjectProperty(entity, propertyName, nodeValue);
        }

        protected override bool GetObjectProperty(McEntity entity, string propertyName, out object objectValue)
        {
            objectValue = null;
            if (entity is McFormat format)
            {
                switch (propertyName)
                {
                    case "Origin":
                        var tfm = GetTfm().Inverse();
                        objectValue = format.Origin.TransformBy(tfm);
                        return true;
                    case "Format":
                        objectValue = format.Format;
                        return true;
                    case "Orientation":
                        objectValue = format.Horizontal;
                        return true;
                    case "Scale":
                        objectValue = format.DbEntity.Scale;
                        return true;
                }
            }
            return base.GetObjectProperty(entity, propertyName, out objectValue);
        }

        protected override void UpdateProjectNodeFromEntityCore(McEntity entity, ProductNodeBase product)
        {
            // Runs the base update first, then returns early unless the node is a FloorBorderNode
            // and the entity a McFormat.
            base.UpdateProjectNodeFromEntityCore(entity, product);
            if (!(product is FloorBorderNode node))
            {
                return;
            }

            if (!(entity is McFormat formatEntity))
            {
                return;
            }

            // Unlike the "Origin" getter, this uses the raw entity origin without the inverse
            // transform. For example, origin (100, 50, 0) with displacement (10, 0, 0) gives a
            // floor plan origin of (110, 50, 0).
            node.FloorPlan.Origin = formatEntity.Origin + node.Displacement;
        }
    }
}
