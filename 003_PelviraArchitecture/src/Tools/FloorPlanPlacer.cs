namespace Pelvira.Architecture.Tools
{
    using System.Collections.Generic;
    using System.Linq;
    using Pelvira.DatabaseServices;
    using Pelvira.Geometry;
    using Pelvira.Symbols;

    /// <summary>
    /// Разместитель видовых экранов.
    /// </summary>
    /// <remarks>Порядок работы:
    /// <list type="number">
    /// <item>
    ///     <description>Создать плейсмент</description>
    /// </item>
    /// <item>
    ///     <description><see cref="PlaceAllPlansStacked"/></description>
    /// </item>
    /// </list>
    /// </remarks>
    internal class FloorPlanPlacer
    {
        /// <summary>
        /// Устанавливает или возвращает координаты точки вставки форматки.
        /// </summary>
        public Point3d TopLeftFormatInsertionPoint { get; set; }

        /// <summary>
        /// Устанавливает видовые экраны видов строительных проектов по имеющейся точке и поворота вставки.
        /// </summary>
        public void PlaceAllPlansStacked(ProjectNode project)
        {
            if (project == null)
            {
                return;
            }

            // Plans of every nesting depth under the project are stacked, not only direct
            // children.
            var allPlans = project.NodeRepository.GetChildren<StoreyPlanNode>(includeSubChildren: true).ToArray();
            PlacePlansStacked(allPlans);
        }

        /// <summary>
        /// Устанавливает видовые экраны видов строительных проектов по имеющейся точке и поворота вставки.
        /// </summary>
        public void PlacePlansStacked(IEnumerable<StoreyPlanNode> plans)
        {
            BoundBlock scheme = null;

            var boundingBlocks = new List<BoundBlock>();
            foreach (var plan in plans)
            {
                // May add null; GetBoundBlock skips nulls and returns null when no plan has a
                // bound block.
                boundingBlocks.Add(plan.GetPlanObjectsBoundBlock());
            }

            scheme = Extensions.GetBoundBlock(boundingBlocks);
            if (scheme == null)
            {
                return;
            }

            McFormat format;
            try
            {
                // If the sheet object cannot be created, nothing is placed and no error is
                // reported.
                format = new McFormat();
            }
            catch (System.Exception)
            {
                format = null;
            }

            if (format != null)
            {
                format.DbEntity.Update();
                // The sheet is sized to the joint extent of all plans, so every plan gets the same
                // sheet size.
                format.SelectFormatFor(scheme);
                // Sheet height in drawing units; with Height 297 and Scale 100 each sheet takes
                // 29700 vertically.
                var formatHeight = format.Height * format.DbEntity.Scale;
                var formatMultyplicity = format.Multiplicity;
                var isFormatHorisontal = format.Horizontal;
                var formatOrigin = format.Origin;
                var formatSize = format.Format;

                // формат с учётом точки вставки плейсмента
                var startOrigin = TopLeftFormatInsertionPoint - Vector3d.YAxis * formatHeight;

                // устанавливаем опорные точки форматок с учётом онвополложения форматки от опорной точки вставки формата (левый нижний угол)
                var viewportOrigin = startOrigin + formatOrigin.GetAsVector().Negate();
                // plans is enumerated a second time here; a lazy sequence must yield the same
                // plans again.
                foreach (var plan in plans)
                {
                    var zone = plan.Zone;
                    if (zone == null)
                    {
                        zone = new StoreyPlanZoneNode(plan);
                    }

                    plan.Origin = viewportOrigin;
                    // Each next plan sits one sheet height lower: the first at viewportOrigin, the
                    // second 29700 below it in the example.
                    viewportOrigin -= Vector3d.YAxis * formatHeight;

                    zone.Setup(formatOrigin, formatSize, isFormatHorisontal, formatMultyplicity);
                    zone.PlaceOnDrawing();
                }
            }
        }

        /// <summary>
        /// Получает координаты точки вставки форматки автоматически по объектам чертежа.
        /// </summary>
        /// <returns>Возвращает true, если удалось корректно вычислить координаты.</returns>
        public bool TryInitInsertPoint()
        {
            // Always returns true; the point falls back to the origin when no active sheet is
            // found.
            this.TopLeftFormatInsertionPoint = GetInsertPointAutomatically();
            return true;
        }

        /// <remarks>
        /// Временная логика: размещаем по левой границе существующих объектов, соотносясь с верхней границей листа:
        /// существующими объектами считаем все объекты Ifc
        /// </remarks>
        private static Point3d GetInsertPointAutomatically()
        {
            var resultPoint = new Point3d(0, 0, 0);

            var bbox = new BoundBlock();

            var filter = new ObjectFilter();
            filter.AddType(Ifc.McIfcEntity.TypeID);

            var ifcConsoleElements = McObjectManager.SelectObjects(filter);
            foreach (var entity in ifcConsoleElements)
            {
                var e = entity.GetObjectOfType<Ifc.McIfcEntity>();

                if(e != null)
                {
                    e.DbEntity.Update();
                    // Only IFC entities set the horizontal position; other drawing objects are
                    // ignored.
                    bbox.MergeWith(e.DbEntity.BoundingBox);
                }
            }

            var doc = McDocument.ActiveDocument;
            if (doc != null)
            {
                var activeView = doc.GetActiveSheet();
                if (activeView != null)
                {
                    var vboundBB = activeView.BoundingBox;
                    if (vboundBB != null)
                    {
                        vboundBB = vboundBB.GetOrthogonal();
                        if (vboundBB != null)
                        {
                            var topLeftBasePoint = bbox.BasePoint;
                            // X comes from the IFC objects' base point and Y from the active
                            // sheet's base point. The point stays at the origin without an active
                            // document, sheet or bounding box.
                            resultPoint.Set(topLeftBasePoint.X, vboundBB.BasePoint.Y, 0);
                        }
                    }
                }
            }

            return resultPoint;
        }

        private static bool TryGetInsertPointFromUser(out Point3d resultPoint)
        {
            return TryGetInsertPointFromUser(out resultPoint, null);
        }

        private static bool TryGetInsertPointFromUser(out Point3d resultPoint, McFormat previewFormat)
        {
            resultPoint = Point3d.Origin;

            var jig = new InputJig();
            
            if (previewFormat != null)
            {
                jig.ExcludeObject(previewFormat.ID);

                var formatHeight = previewFormat.Height * previewFormat.DbEntity.Scale;

                // формат с учётом точки вставки плейсмента
                // для перемещения объекта примерно в точку вставки курсором, состыковав левый верхний угол
                jig.MouseMove = ((sender, args) =>
                {
                    // Keeps the cursor at the sheet's top-left corner, since Origin is taken one
                    // sheet height below it.
                    previewFormat.Origin = args.Point - Vector3d.YAxis * formatHeight;
                    previewFormat.DbEntity.Update();
                });
            }

            try
            {
                var result = jig.GetPoint(Properties.Resources.FloorPlanPlacer_SelectPoint_UserPrompt);
                if (result.Result != InputResult.ResultCode.Ok)
                    return false;

                resultPoint = result.Point;
            }
            catch (System.Exception)
            {
                // Any input failure counts as cancellation, and resultPoint stays Point3d.Origin.
                return false;
            }

            return true;
        }
    }
}
