/*
 * Lays out floor plans one below another on the drawing, each in its own format frame.
 * FormatSelector picks one frame size, orientation and scale that fits the merged bounding box of
 * all plans' products, and every plan shares that frame. Each plan's origin is then stepped down
 * by one scaled frame height from TopLeftFormatInsertionPoint, and its FloorBorderNode is set up
 * and placed. TopLeftFormatInsertionPoint must be set before placing, either directly or through
 * TryInitInsertPoint, which derives it from the IFC entities and the active sheet.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.DatabaseServices;
using Pelvira.Ifc.IfcViewer;
using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture.Tools
{
    class FloorPlanPlacer
    {
        #region Свойства

        public Point3d TopLeftFormatInsertionPoint { get; set; }
        #endregion

        #region Методы

        /// <summary>
        /// A null project is ignored; otherwise every FloorPlanNode that the project's storage
        /// returns for GetChildren with the true flag is placed.
        /// </summary>
        public void PlaceAllFloorPlansStacked(ProjectNode project)
        {
            if (project == null)
                return;

            var floorPlanCollection = project.NodeStorage.GetChildren<FloorPlanNode>(true).ToArray();

            PlaceFloorPlansStacked(floorPlanCollection);
        }

        /// <summary>
        /// The collection is enumerated twice, once for bounds and once for placement, so it must
        /// yield the same nodes in the same order both times.
        /// </summary>
        public void PlaceFloorPlansStacked( IEnumerable<FloorPlanNode> floorPlanCollection )
        {
            BoundBlock bbox = null;
            
            var bboxList = new List<BoundBlock>();

            foreach (var floorPlanNode in floorPlanCollection)
            {
                var currentBox = floorPlanNode.GetProductsBoundBlock();
                bboxList.Add(currentBox);
            }

            bbox = bboxList.GetBoundBlock();

            // When the merged box is null, nothing is placed and no node is changed.
            if (bbox == null)
                return;

            // Zeroing the third direction and the base point's Z flattens the box, so only its
            // plan extent counts when a format is fitted.
            bbox.Direction3 = new Vector3d();
            bbox.BasePoint = new Point3d(bbox.BasePoint.X, bbox.BasePoint.Y, 0d);

            var format = new McFormat();
            // The entity is updated first so that its Scale holds a starting value; SelectFormat
            // skips every standard scale smaller than that value.
            format.DbEntity.Update();

            var formatSelector = new FormatSelector();
            formatSelector.SelectFormat( format, bbox );

            var formatHeight = format.Height * format.DbEntity.Scale;
            var scaleToPrint = format.DbEntity.Scale;
            var horizontaty = format.Horizontal;
            var geomCenter = format.Origin;
            var formatStyle = format.Format;

            // Worked example: with the insertion point at (0,0) and a frame 297 high at scale 100,
            // formatHeight is 29700 and the cursor is (0,-29700).
            var cursorPoint = TopLeftFormatInsertionPoint - Vector3d.YAxis*formatHeight; // Курсор для вставки очередной рамки

            // SelectFormat moved format.Origin onto the plans' box, giving geomCenter. Because
            // geomCenter + shift equals the cursor point, a node whose origin is shift places that
            // point on the cursor.
            var shift = cursorPoint + geomCenter.GetAsVector().Negate();
            foreach (var node in floorPlanCollection)
            {
                var innerBorder = node.FloorBorder;

                // A plan without a border gets a new FloorBorderNode created for it.
                if (innerBorder == null)
                    innerBorder = new FloorBorderNode(node);

                node.Origin = shift;
                // Each following plan lands one frame height lower; in the example above, the next
                // origin is 29700 below the previous one.
                shift -= Vector3d.YAxis*formatHeight;

                // Every border receives the same centre, size, orientation and print scale,
                // because a single format was chosen for all plans.
                innerBorder.Setup(geomCenter, formatStyle, horizontaty, 1, scaleToPrint);
                innerBorder.PlaceOnDrawing();
            }
        }

        /// <summary>
        /// This always returns true, since the automatic point always yields some value.
        /// </summary>
        public bool TryInitInsertPoint()
        {
            TopLeftFormatInsertionPoint = GetInsertPointAutomatically();
            return true;
        }

        /// <summary>
        /// X comes from the base point of the box merged from the bounding boxes of all selected
        /// IFC entities. Y comes from the base point of the active sheet's orthogonal bounding box,
        /// and Z is 0. The method returns the origin when there is no document, no sheet box, or no
        /// orthogonal form of it.
        /// </summary>
        private static Point3d GetInsertPointAutomatically()
        {
            var result = new Point3d(0, 0, 0);

            var bbox = new BoundBlock();
            var ifcObjectFilter = new ObjectFilter();
            ifcObjectFilter.AddType(McIfcEntity.TypeID);

            var ifcSelectedIds = McObjectManager.SelectObjects(ifcObjectFilter);
            foreach (var objectId in ifcSelectedIds)
            {
                var ifcObject = objectId.GetObjectOfType<McIfcEntity>();
                if (ifcObject != null)
                    bbox.MergeWith( ifcObject.DbEntity.BoundingBox );
            }

            var doc = McDocument.ActiveDocument;
            var sheet = doc?.GetActiveSheet();
            var docBbox = sheet?.BoundingBox;

            if (docBbox == null)
                return result;

            docBbox = docBbox.GetOrthogonal();

            if (docBbox == null)
                return result;

            var bboxCenter = bbox.BasePoint;
            result.Set(bboxCenter.X, docBbox.BasePoint.Y, 0);

            return result;
        }

        private static bool TryGetInsertPointFromUser(out Point3d resultPoint)
        {
            return TryGetInsertPointFromUser(out resultPoint, null);
        }

        /// <summary>
        /// With a preview format, the jig excludes that format from picking and, on each mouse
        /// move, sets the format's origin one scaled frame height below the cursor and updates it.
        /// A non-Normal input result or any exception returns false and leaves resultPoint at its
        /// default.
        /// </summary>
        private static bool TryGetInsertPointFromUser( out Point3d resultPoint, McFormat previewFormat )
        {
            resultPoint = new Point3d();

            var inputJig = new InputJig();

            if (previewFormat != null)
            {
                inputJig.ExcludeObject(previewFormat.ID);

                var formatHeight = previewFormat.Height*previewFormat.DbEntity.Scale;

                inputJig.MouseMove =
                    (sender, e) =>
                    {
                        previewFormat.Origin = e.Point - Vector3d.YAxis*formatHeight;
                        previewFormat.DbEntity.Update();
                    };
            }

            try
            {
                var result = inputJig.GetPoint(Resources.FloorPlanPlacer_SelectPoint_UserPrompt );

                if (result.Result != InputResult.ResultCode.Normal)
                    return false;

                resultPoint = result.Point;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
