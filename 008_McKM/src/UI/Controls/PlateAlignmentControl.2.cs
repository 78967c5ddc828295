/*
 * Draws a small WPF diagram of a plate and lets the user pick an alignment position on it by
 * hovering over and clicking marker visuals. The diagram is a flat rectangle, a curved profile
 * with a zig-zag break on its right side, or a box in oblique 3D. Changing the contour type or the
 * 3D flag rebuilds the list of PlateAlignmentPoint children that the control hosts as its visual
 * and logical children. A click copies the clicked point's Alignment into the PlateAlignment
 * property. OnRender builds the outline into three geometries, one for each of the solid, dash-dot
 * and dash pens, and then asks every point to draw itself. The static sGetAlignmentPoint turns an
 * alignment type into control coordinates; in 3D it goes through get3dCubePoint, which builds
 * every box point from four front-face corners.
 */
using Pelvira.Geometry;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace McKM.UI.Controls
{
    /// <summary>
    /// Picture alignment points control
    /// </summary>
    public class PlateAlignmentControl : FrameworkElement
    {
        //Line thickness
        private const double PLATE_LINE_THICKNESS = 2;

        //Distance from the left top conrol corner to the plate
        public const double PLATE_LINE_OFFSET = 15;

        //Alignment point size
        public const double PLATE_ALIGNMENT_POINT_SIZE = 10;

        //Zig-Zag line offset
        public const double PLATE_ZIGZAG_OFFSET = 10;

        /// <summary>
        /// Shift from the front face of the box to its back face: 20 right and 20 up on screen. The
        /// curved outline also uses the X value as the sideways swing of its zig-zag.
        /// </summary>
        public const double CUBE3D_OFFSET_X = 20;
        public const double CUBE3D_OFFSET_Y = 20;

        /// <summary>
        /// Names a box point by three positions: left, middle or right along X; near, middle or far
        /// in depth; bottom, middle or top in height. eUndef is matched by no case in
        /// get3dCubePoint, so it falls to the warning branch and yields (0,0).
        /// </summary>
        private enum e3dCubePnt
        {
            eUndef = 0,

            eLeft_Near_Bot = 1,
            eLeft_Near_Middle = 2,
            eLeft_Near_Top = 3,

            eLeft_Middle_Bot = 4,
            eLeft_Middle_Middle = 5,
            eLeft_Middle_Top = 6,

            eLeft_Far_Bot = 7,
            eLeft_Far_Middle = 8,
            eLeft_Far_Top = 9,

            eMiddle_Near_Bot = 10,
            eMiddle_Near_Middle = 11,
            eMiddle_Near_Top = 12,

            eMiddle_Middle_Bot = 13,
            eMiddle_Middle_Middle = 14,
            eMiddle_Middle_Top = 15,

            eMiddle_Far_Bot = 16,
            eMiddle_Far_Middle = 17,
            eMiddle_Far_Top = 18,

            eRight_Near_Bot = 19,
            eRight_Near_Middle = 20,
            eRight_Near_Top = 21,

            eRight_Middle_Bot = 22,
            eRight_Middle_Middle = 23,
            eRight_Middle_Top = 24,

            eRight_Far_Bot = 25,
            eRight_Far_Middle = 26,
            eRight_Far_Top = 27
        }

        /// <summary>
        /// The default contour is Rect. A change re-renders the control and also rebuilds the
        /// alignment point children through On_PlateContourType_Changed, because each contour type
        /// has its own set of points.
        /// </summary>
        public static readonly DependencyProperty PlateContourTypeProperty = DependencyProperty.Register(
          "PlateContourType",
          typeof(KmPlate.ContourType),
          typeof(PlateAlignmentControl),
          new FrameworkPropertyMetadata(KmPlate.ContourType.Rect, FrameworkPropertyMetadataOptions.AffectsRender, On_PlateContourType_Changed));

        /// <summary>
        /// Type of the plate
        /// </summary>
        public KmPlate.ContourType PlateContourType { get { return (KmPlate.ContourType)GetValue(PlateContourTypeProperty); } set { SetValue(PlateContourTypeProperty, value); } }

        /// <summary>
        /// The `as` cast guards against the callback being raised for an object of another type.
        /// Rebuilding here keeps the hosted point set in step with the new contour.
        /// </summary>
        private static void On_PlateContourType_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as PlateAlignmentControl;
            if (control != null) { control.UpdateAlignmentPoints(); }
        }

        /// <summary>
        /// Plate alignment point
        /// </summary>
        public static readonly DependencyProperty PlateAlignmentProperty = DependencyProperty.Register(
          "PlateAlignment",
          typeof(KmObject.KmAlignmentType),
          typeof(PlateAlignmentControl),
          new FrameworkPropertyMetadata(KmObject.KmAlignmentType.kUndef, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Set by OnMouseLeftButtonDown from the clicked point. It defaults to kUndef, and a change
        /// only re-renders; the point set is not rebuilt.
        /// </summary>
        public KmObject.KmAlignmentType PlateAlignment { get { return (KmObject.KmAlignmentType)GetValue(PlateAlignmentProperty); } set { SetValue(PlateAlignmentProperty, value); } }

        /// <summary>
        /// Current plate type
        /// </summary>
        public static readonly DependencyProperty PlateViewTypeProperty = DependencyProperty.Register(
          "PlateViewType",
          typeof(KmPlate.OrientationType),
          typeof(PlateAlignmentControl),
          new FrameworkPropertyMetadata(KmPlate.OrientationType.Front, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Read only on the 2D path of sGetAlignmentPoint, where any view other than Front pulls
        /// the top and bottom plate lines further in. A change re-renders but does not rebuild the
        /// points.
        /// </summary>
        public KmPlate.OrientationType PlateViewType { get { return (KmPlate.OrientationType)GetValue(PlateViewTypeProperty); } set { SetValue(PlateViewTypeProperty, value); } }

        /// <summary>
        /// Plate alignment values on elevation and external view are different. Alignmnet values changed
        /// </summary>
        public static readonly DependencyProperty AreAlignmentValuesDifferentProperty = DependencyProperty.Register(
          "AreAlignmentValuesDifferent",
          typeof(bool),
          typeof(PlateAlignmentControl),
          new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// A change only triggers a re-render; it does not rebuild the point set.
        /// </summary>
        public bool AreAlignmentValuesDifferent { get { return (bool)GetValue(AreAlignmentValuesDifferentProperty); } set { SetValue(AreAlignmentValuesDifferentProperty, value); } }


        /// <summary>
        /// Defaults to false, which gives the flat 2D diagram. A change both re-renders and
        /// rebuilds the points, because 3D uses a different layout and, for Custom contours, a
        /// different set of points.
        /// </summary>
        public static readonly DependencyProperty Is3DProperty = DependencyProperty.Register(
          "Is3D",
          typeof(bool),
          typeof(PlateAlignmentControl),
          new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, On_Is3D_Changed));

        public bool Is3D { get { return (bool)GetValue(Is3DProperty); } set { SetValue(Is3DProperty, value); } }
        /// <summary>
        /// Same rebuild as for a contour change, so the hosted points match the current Is3D value.
        /// </summary>
        private static void On_Is3D_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as PlateAlignmentControl;
            if (control != null) { control.UpdateAlignmentPoints(); }
        }


        /// <summary>
        /// Brush to draw lines.
        /// </summary>
        public static readonly DependencyProperty LinesBrushProperty = DependencyProperty.Register(
          "LinesBrush",
          typeof(Brush),
          typeof(PlateAlignmentControl),
          new FrameworkPropertyMetadata(Brushes.Gray, FrameworkPropertyMetadataOptions.AffectsRender, On_LinesBrush_Changed));

        /// <summary>
        /// Brush to draw lines.
        /// </summary>
        public Brush LinesBrush { get { return (Brush)GetValue(LinesBrushProperty); } set { SetValue(LinesBrushProperty, value); } }

        /// <summary>
        /// The cached pens are frozen with the old brush, so they are dropped here. The
        /// AffectsRender flag then causes OnRender, where InitPens creates new pens from the new
        /// brush.
        /// </summary>
        private static void On_LinesBrush_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as PlateAlignmentControl;
            if (control != null) { control.ClearPens(); }
        }


        /// <summary>
        /// Alignment point controls
        /// </summary>
        private List<PlateAlignmentPoint> m_AlignmentPoints = new List<PlateAlignmentPoint>();

        /// <summary>
        /// Mouse hower alignment point
        /// </summary>
        private PlateAlignmentPoint m_MouseHoverPnt = null;

        /// <summary>
        /// Class constructor
        /// </summary>
        public PlateAlignmentControl()
        {
            // At construction every dependency property still holds its default (Rect, not 3D), so
            // the control starts with the nine rectangle points. WPF runs the change callbacks
            // only when a value actually differs, so setting a default value later does not
            // rebuild again.
            UpdateAlignmentPoints();
        }

        /// <summary>
        /// WPF renders and hit-tests only the children it can reach through this count and
        /// GetVisualChild. Both members therefore have to stay in step with m_AlignmentPoints.
        /// </summary>
        protected override int VisualChildrenCount => m_AlignmentPoints.Count;

        /// <summary>
        /// The list order is the child order, so later points render above earlier ones. An index
        /// out of range returns null instead of throwing.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (index >= 0 && index < m_AlignmentPoints.Count)
            {
                return m_AlignmentPoints[index];
            }
            return null;
        }

        /// <summary>
        /// Keeps at most one point flagged as hovered. Moving from one point to another clears the
        /// old flag before setting the new one; moving onto empty control area clears the flag and
        /// forgets the point.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            Point pnt = e.GetPosition(this);
            // HitTest returns the topmost visual under the cursor, which may be a child point or
            // the control itself through its transparent background.
            HitTestResult hitResult = VisualTreeHelper.HitTest(this, pnt);
            if (hitResult == null)
            {
                return;
            }

            // Any hit other than a PlateAlignmentPoint counts as leaving the points.
            PlateAlignmentPoint hitAlmntPoint = hitResult.VisualHit as PlateAlignmentPoint;
            if (hitAlmntPoint != null)
            {
                // If the cursor stays on the same point, its flag is cleared and then set again on
                // the next line, so it ends up hovered.
                if (m_MouseHoverPnt != null)
                {
                    m_MouseHoverPnt.IsMouseHover = false;
                }
                m_MouseHoverPnt = hitAlmntPoint;
                m_MouseHoverPnt.IsMouseHover = true;
            }
            else if (m_MouseHoverPnt != null)
            {
                // Reached when the cursor is over the control but not over any point.
                m_MouseHoverPnt.IsMouseHover = false;
                m_MouseHoverPnt = null;
            }
        }

        /// <summary>
        /// Only a click that hit-tests onto a point changes the selection. A click elsewhere leaves
        /// PlateAlignment as it was.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            Point pnt = e.GetPosition(this);
            HitTestResult hitResult = VisualTreeHelper.HitTest(this, pnt);
            if (hitResult == null)
            {
                return;
            }

            PlateAlignmentPoint hitAlmntPoint = hitResult.VisualHit as PlateAlignmentPoint;
            if (hitAlmntPoint != null)
            {
                // Setting the dependency property re-renders the control through its AffectsRender
                // flag and notifies any bindings.
                PlateAlignment = hitAlmntPoint.Alignment;
            }
        }

        /// <summary>
        /// Draws the outline into three geometries keyed by line style, strokes the non-empty ones,
        /// and then redraws every alignment point. WPF renders the children's drawings above this
        /// content.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // A null context gives nothing to draw into, so the method returns at once.
            if (drawingContext == null) { return; }

            //Check render width and height
            Size renderSize = RenderSize;
            // When either dimension fails the FLE test against 0, the method returns before
            // anything is drawn, and the points are not redrawn either.
            if (Pelvira.Util.FLE(renderSize.Height, 0) || Pelvira.Util.FLE(renderSize.Width, 0))
            {
                return;
            }

            //Clear background
            drawingContext.DrawRectangle(new SolidColorBrush(Colors.Transparent), null, new Rect(0, 0, renderSize.Width, renderSize.Height));
            // The pens are created lazily here so that the DrawGeometry calls below always have
            // non-null pens, including after ClearPens.
            InitPens();

            // Solid lines carry the visible outline, dash-dot carries the curved plate's centre
            // line, and dash carries the hidden box edges. Any geometry left without figures is
            // skipped when drawing.
            PathGeometry drawGemetry = new PathGeometry();
            PathGeometry internalDashDotGeometry = new PathGeometry();
            PathGeometry externalDashGeometry = new PathGeometry();
            // In 3D the same box is drawn whatever the contour type; the contour only changes
            // which points UpdateAlignmentPoints creates.
            if (Is3D)
            {
                //3-Dimention cube drawing
                Point nearLeftBotPnt = get3dCubePoint(renderSize, e3dCubePnt.eLeft_Near_Bot);
                // Example for a 200×100 control: the near corners are left (15,85)/(15,35) and
                // right (165,85)/(165,35), and the far corners sit 20 right and 20 up. That puts
                // the far right top at (185,15), so the box stays 15 in from the top and right
                // edges.
                Point nearLeftTopPnt = get3dCubePoint(renderSize, e3dCubePnt.eLeft_Near_Top);
                Point farLeftBotPnt = get3dCubePoint(renderSize, e3dCubePnt.eLeft_Far_Bot);
                Point farLeftTopPnt = get3dCubePoint(renderSize, e3dCubePnt.eLeft_Far_Top);
                Point nearRightBotPnt = get3dCubePoint(renderSize, e3dCubePnt.eRight_Near_Bot);
                Point nearRightTopPnt = get3dCubePoint(renderSize, e3dCubePnt.eRight_Near_Top);
                Point farRightBotPnt = get3dCubePoint(renderSize, e3dCubePnt.eRight_Far_Bot);
                Point farRightTopPnt = get3dCubePoint(renderSize, e3dCubePnt.eRight_Far_Top);

                // The right face is traced back to its start point, so it forms a closed loop.
                PathFigure rightCubeFigure = new PathFigure();
                rightCubeFigure.StartPoint = nearRightBotPnt;
                rightCubeFigure.Segments.Add(new LineSegment(nearRightTopPnt, true));
                rightCubeFigure.Segments.Add(new LineSegment(farRightTopPnt, true));
                rightCubeFigure.Segments.Add(new LineSegment(farRightBotPnt, true));
                rightCubeFigure.Segments.Add(new LineSegment(nearRightBotPnt, true));

                // Only three sides of the top face are traced; the fourth, nearRightTop to
                // farRightTop, is already part of the right face.
                PathFigure topCubeFigure = new PathFigure();
                topCubeFigure.StartPoint = farRightTopPnt;
                topCubeFigure.Segments.Add(new LineSegment(farLeftTopPnt, true));
                topCubeFigure.Segments.Add(new LineSegment(nearLeftTopPnt, true));
                topCubeFigure.Segments.Add(new LineSegment(nearRightTopPnt, true));

                // Adds the front face's left and bottom edges. Its right and top edges come from
                // the other two figures.
                PathFigure leftCubeFigure = new PathFigure();
                leftCubeFigure.StartPoint = nearLeftTopPnt;
                leftCubeFigure.Segments.Add(new LineSegment(nearLeftBotPnt, true));
                leftCubeFigure.Segments.Add(new LineSegment(nearRightBotPnt, true));

                drawGemetry.Figures.Add(rightCubeFigure);
                drawGemetry.Figures.Add(topCubeFigure);
                drawGemetry.Figures.Add(leftCubeFigure);

                // The two edges that run from the far left top down to the near left bottom, both
                // meeting at the hidden far left bottom corner.
                PathFigure internalDashDotCubeFigure = new PathFigure();
                internalDashDotCubeFigure.StartPoint = farLeftTopPnt;
                internalDashDotCubeFigure.Segments.Add(new LineSegment(farLeftBotPnt, true));
                internalDashDotCubeFigure.Segments.Add(new LineSegment(nearLeftBotPnt, true));

                // The back bottom edge; with the figure above it completes the three edges that
                // meet at the hidden corner.
                PathFigure externalDAshCubeFigure = new PathFigure();
                externalDAshCubeFigure.StartPoint = farLeftBotPnt;
                externalDAshCubeFigure.Segments.Add(new LineSegment(farRightBotPnt, true));

                // Both hidden-edge figures are stroked with the dash pen; internalDashDotGeometry
                // stays empty on the 3D path.
                externalDashGeometry.Figures.Add(internalDashDotCubeFigure);
                externalDashGeometry.Figures.Add(externalDAshCubeFigure);
            }
            else
            {
                // The 2D outline uses the same corners that sGetAlignmentPoint gives the corner
                // points, so the outline and the points line up. Example for a 200×100 Front view:
                // (15,15), (15,85), (185,15), (185,85).
                Point topLeftPnt = sGetAlignmentPoint(renderSize, PlateViewType, KmObject.KmAlignmentType.kLeftTop, Is3D);
                Point bottomLeftPnt = sGetAlignmentPoint(renderSize, PlateViewType, KmObject.KmAlignmentType.kLeftBottom, Is3D);
                Point topRightPnt = sGetAlignmentPoint(renderSize, PlateViewType, KmObject.KmAlignmentType.kRightTop, Is3D);
                Point bottomRightPnt = sGetAlignmentPoint(renderSize, PlateViewType, KmObject.KmAlignmentType.kRightBottom, Is3D);

                // Any contour other than Curved, including Custom, is drawn as the closed
                // rectangle.
                if (PlateContourType == KmPlate.ContourType.Curved)
                {
                    // Because the top Y is k×15 and the bottom Y is height − k×15, this midpoint
                    // always sits at height/2, the same place where kOnCenter draws its point.
                    Point onCentrPnt = topLeftPnt + ((bottomLeftPnt - topLeftPnt) / 2);
                    Point onCentrFarPnt = topRightPnt + ((bottomRightPnt - topRightPnt) / 2);

                    PathFigure centerLineFigure = new PathFigure();
                    centerLineFigure.StartPoint = onCentrPnt;
                    centerLineFigure.Segments.Add(new LineSegment(onCentrFarPnt, true));
                    internalDashDotGeometry.Figures.Add(centerLineFigure);

                    // Left open on the right side: top, left and bottom edges only, because the
                    // zig-zag figure stands in for the right edge.
                    PathFigure basePlateFigure = new PathFigure();
                    basePlateFigure.StartPoint = topRightPnt;
                    basePlateFigure.Segments.Add(new LineSegment(topLeftPnt, true));
                    basePlateFigure.Segments.Add(new LineSegment(bottomLeftPnt, true));
                    basePlateFigure.Segments.Add(new LineSegment(bottomRightPnt, true));
                    drawGemetry.Figures.Add(basePlateFigure);

                    // Starts PLATE_ZIGZAG_OFFSET above the top right corner, so the break line
                    // sticks out past the plate.
                    PathFigure zigZagPathFigure = new PathFigure();
                    zigZagPathFigure.StartPoint = new Point(topRightPnt.X, topRightPnt.Y - PLATE_ZIGZAG_OFFSET);
                    zigZagPathFigure.Segments.Add(new LineSegment(topRightPnt, true));

                    // Example with the right centre at (185,50): the path runs (185,5), (185,15),
                    // (185,40), (165,45), (205,55), (185,60), (185,95). That is a Z-shaped break
                    // around the centre line, which then continues 10 past the bottom corner.
                    Point em = onCentrFarPnt;
                    Point em1 = em; em1.Y -= PLATE_ZIGZAG_OFFSET;
                    Point em2 = em; em2.Y -= PLATE_ZIGZAG_OFFSET / 2; em2.X -= CUBE3D_OFFSET_X;
                    Point em3 = em; em3.Y += PLATE_ZIGZAG_OFFSET / 2; em3.X += CUBE3D_OFFSET_X;
                    Point em4 = em; em4.Y += PLATE_ZIGZAG_OFFSET;
                    zigZagPathFigure.Segments.Add(new LineSegment(em1, true));
                    zigZagPathFigure.Segments.Add(new LineSegment(em2, true));
                    zigZagPathFigure.Segments.Add(new LineSegment(em3, true));
                    zigZagPathFigure.Segments.Add(new LineSegment(em4, true));
                    // Ends PLATE_ZIGZAG_OFFSET below the bottom right corner, mirroring the start
                    // above the top.
                    zigZagPathFigure.Segments.Add(new LineSegment(new Point(bottomRightPnt.X, bottomRightPnt.Y + PLATE_ZIGZAG_OFFSET), true));
                    drawGemetry.Figures.Add(zigZagPathFigure);
                }
                else
                {
                    // IsClosed adds the fourth edge from topRightPnt back to topLeftPnt, so only
                    // three segments are needed.
                    PathFigure pathFigure = new PathFigure();
                    pathFigure.StartPoint = topLeftPnt;
                    pathFigure.Segments.Add(new LineSegment(bottomLeftPnt, true));
                    pathFigure.Segments.Add(new LineSegment(bottomRightPnt, true));
                    pathFigure.Segments.Add(new LineSegment(topRightPnt, true));
                    pathFigure.IsClosed = true;
                    drawGemetry.Figures.Add(pathFigure);
                }
            }

            // Empty geometries are skipped, so each pen draws only when its branch added figures.
            if (drawGemetry.Figures != null && drawGemetry.Figures.Count > 0)
            {
                drawingContext.DrawGeometry(null, m_SolidLinesPen, drawGemetry);
            }

            if (internalDashDotGeometry.Figures != null && internalDashDotGeometry.Figures.Count > 0)
            {
                drawingContext.DrawGeometry(null, m_DashDotLinesPen, internalDashDotGeometry);
            }

            if (externalDashGeometry.Figures != null && externalDashGeometry.Figures.Count > 0)
            {
                drawingContext.DrawGeometry(null, m_DashLinesPen, externalDashGeometry);
            }

            // Each point redraws its own visual on every control render, so property changes that
            // re-render the control also refresh the points.
            foreach (var almntPoint in m_AlignmentPoints)
            {
                if (almntPoint != null)
                {
                    almntPoint.Draw();
                }
            }
        }

        /// <summary>
        /// Update alignment points
        /// </summary>
        public void UpdateAlignmentPoints()
        {
            // The old points are detached from both trees before the list is cleared; a visual
            // that still has a parent cannot be added again, and without this the old children
            // would stay in the tree.
            foreach (var item in m_AlignmentPoints)
            {
                if (item != null)
                {
                    RemoveVisualChild(item);
                    RemoveLogicalChild(item);
                }
            }
            // From here until the loop below re-adds them, the control reports zero visual
            // children.
            m_AlignmentPoints.Clear();

            // In 3D, a Custom contour gets three points on the near left edge. Rect gets nine
            // points on the bottom face, and Curved gets three points along the top left edge in
            // depth. Any other contour gets no points.
            if (Is3D)
            {
                // Custom gets points only in 3D; the 2D branch below has no Custom case, so it
                // leaves the list empty.
                if (PlateContourType == KmPlate.ContourType.Custom)
                {
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kCustBottom));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kOnCenter));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kCustTop));
                }
                else if (PlateContourType == KmPlate.ContourType.Rect)
                {
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kLeftTop));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kLeftMiddle));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kLeftBottom));

                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kTopMiddle));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kCenter));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kBottomMiddle));

                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kRightTop));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kRightMiddle));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kRightBottom));
                }
                else if (PlateContourType == KmPlate.ContourType.Curved)
                {
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kInternal));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kOnCenter));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kExternal));
                }
            }
            else
            {
                // In 2D only Curved and Rect add points. Curved puts its three points down the
                // left edge (external at top, on-centre in the middle, internal at the bottom),
                // and Rect uses a 3×3 grid.
                if (PlateContourType == KmPlate.ContourType.Curved)
                {
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kInternal));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kOnCenter));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kExternal));
                }
                else if (PlateContourType == KmPlate.ContourType.Rect)
                {
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kLeftTop));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kLeftMiddle));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kLeftBottom));

                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kTopMiddle));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kCenter));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kBottomMiddle));

                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kRightTop));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kRightMiddle));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kRightBottom));
                }
            }




            // Logical and visual parenting happen only after the list is complete, so
            // VisualChildrenCount matches the attached children. The method itself does not
            // request a redraw; the AffectsRender flag on the properties that call it does that.
            foreach (var item in m_AlignmentPoints)
            {
                if (item != null)
                {
                    AddLogicalChild(item);
                    AddVisualChild(item);
                }
            }
        }

        /// <summary>
        /// Pen to draw solid line
        /// </summary>
        private Pen m_SolidLinesPen;
        /// <summary>
        /// Pen to draw dash dot lines
        /// </summary>
        private Pen m_DashDotLinesPen;
        /// <summary>
        /// Pen to draw dashed lines
        /// </summary>
        private Pen m_DashLinesPen;

        /// <summary>
        /// Nulls all three pens so InitPens rebuilds them on the next render with the current
        /// LinesBrush.
        /// </summary>
        private void ClearPens()
        {
            m_SolidLinesPen = null;
            m_DashDotLinesPen = null;
            m_DashLinesPen = null;
        }

        /// <summary>
        /// Each pen is created only when its field is null, so pens are reused across renders until
        /// ClearPens runs. All three share LinesBrush and PLATE_LINE_THICKNESS and differ only in
        /// dash style.
        /// </summary>
        private void InitPens()
        {
            if (m_SolidLinesPen == null)
            {
                m_SolidLinesPen = new Pen(LinesBrush, PLATE_LINE_THICKNESS);
                // A frozen pen cannot be changed and costs less to render. CanFreeze is false when
                // the brush cannot be frozen, and then the pen is kept unfrozen.
                if (m_SolidLinesPen.CanFreeze)
                {
                    m_SolidLinesPen.Freeze();
                }
            }
            if (m_DashDotLinesPen == null)
            {
                m_DashDotLinesPen = new Pen(LinesBrush, PLATE_LINE_THICKNESS);
                m_DashDotLinesPen.DashStyle = DashStyles.DashDot;
                if (m_DashDotLinesPen.CanFreeze)
                {
                    m_DashDotLinesPen.Freeze();
                }
            }
            if (m_DashLinesPen == null)
            {
                m_DashLinesPen = new Pen(LinesBrush, PLATE_LINE_THICKNESS);
                m_DashLinesPen.DashStyle = DashStyles.Dash;
                if (m_DashLinesPen.CanFreeze)
                {
                    m_DashLinesPen.Freeze();
                }
            }
        }

        /// <summary>
        /// Only the four near (front-face) corners are computed from the control size; every other
        /// point is derived from them by midpoints or by half or full shifts of CUBE3D_OFFSET_X/Y.
        /// Recursion is at most three calls deep, for example LeftMiddleMiddle → LeftNearMiddle →
        /// LeftNearBot.
        /// </summary>
        static private Point get3dCubePoint(Size controlRenderSize, PlateAlignmentControl.e3dCubePnt cubePnt)
        {
            // Stays (0,0) for any value that no case handles, after the warning below.
            Point pnt = new Point(0, 0);
            switch (cubePnt)
            {
                //3d cubepoints
                case PlateAlignmentControl.e3dCubePnt.eLeft_Near_Bot:
                    // The front face keeps PLATE_LINE_OFFSET from the left and bottom edges. Its
                    // right edge is held back a further CUBE3D_OFFSET_X and its top edge a further
                    // CUBE3D_OFFSET_Y, which leaves room for the far face.
                    pnt.X = PLATE_LINE_OFFSET;
                    pnt.Y = controlRenderSize.Height - PLATE_LINE_OFFSET;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eLeft_Near_Top:
                    pnt.X = PLATE_LINE_OFFSET;
                    pnt.Y = PLATE_LINE_OFFSET + CUBE3D_OFFSET_Y;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eRight_Near_Bot:
                    // Example for width 200: 200 − 15 − 20 = 165.
                    pnt.X = controlRenderSize.Width - PLATE_LINE_OFFSET - CUBE3D_OFFSET_X;
                    pnt.Y = controlRenderSize.Height - PLATE_LINE_OFFSET;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eRight_Near_Top:
                    pnt.X = controlRenderSize.Width - PLATE_LINE_OFFSET - CUBE3D_OFFSET_X;
                    pnt.Y = PLATE_LINE_OFFSET + CUBE3D_OFFSET_Y;
                    break;

                //aliaments points
                case PlateAlignmentControl.e3dCubePnt.eLeft_Near_Middle:
                    // A midpoint of two corners: start plus half the vector between them. For a
                    // 200×100 control, (15,85) and (15,35) give (15,60).
                    Point rightPnt1 = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Bot);
                    Point lefthPnt1 = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Top);
                    pnt = rightPnt1 + (lefthPnt1 - rightPnt1) / 2;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eLeft_Middle_Bot:
                    // A "Middle" depth point is half the depth shift away: 10 right and 10 up. For
                    // example, (15,85) becomes (25,75).
                    pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Bot);
                    pnt.X += CUBE3D_OFFSET_X / 2;
                    pnt.Y -= CUBE3D_OFFSET_Y / 2;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eLeft_Middle_Middle:
                    pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Middle);
                    pnt.X += CUBE3D_OFFSET_X / 2;
                    pnt.Y -= CUBE3D_OFFSET_Y / 2;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eLeft_Middle_Top:
                    pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Top);
                    pnt.X += CUBE3D_OFFSET_X / 2;
                    pnt.Y -= CUBE3D_OFFSET_Y / 2;
                    break;
                // A "Far" depth point gets the full shift: 20 right and 20 up. For example,
                // (15,85) becomes (35,65).
                case PlateAlignmentControl.e3dCubePnt.eLeft_Far_Bot:
                    pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Bot);
                    pnt.X += CUBE3D_OFFSET_X;
                    pnt.Y -= CUBE3D_OFFSET_Y;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eLeft_Far_Middle:
                    pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Middle);
                    pnt.X += CUBE3D_OFFSET_X;
                    pnt.Y -= CUBE3D_OFFSET_Y;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eLeft_Far_Top:
                    pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Top);
                    pnt.X += CUBE3D_OFFSET_X;
                    pnt.Y -= CUBE3D_OFFSET_Y;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eMiddle_Near_Bot:
                    Point rightPnt2 = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Bot);
                    Point lefthPnt2 = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Bot);
                    pnt = rightPnt2 + (lefthPnt2 - rightPnt2) / 2;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eMiddle_Near_Middle:
                    // Midpoint of the front-face diagonal, which is the centre of the near face.
                    // For a 200×100 control, (15,85) and (165,35) give (90,60).
                    Point rightPnt3 = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Bot);
                    Point lefthPnt3 = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Top);
                    pnt = rightPnt3 + (lefthPnt3 - rightPnt3) / 2;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eMiddle_Near_Top:
                    Point rightPnt5 = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Top);
                    Point lefthPnt5 = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Top);
                    pnt = rightPnt5 + (lefthPnt5 - rightPnt5) / 2;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eMiddle_Middle_Bot:
                    pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eMiddle_Near_Bot);
                    pnt.X += CUBE3D_OFFSET_X / 2;
                    pnt.Y -= CUBE3D_OFFSET_Y / 2;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eMiddle_Middle_Middle:
                    pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eMiddle_Near_Middle);
                    pnt.X += CUBE3D_OFFSET_X / 2;
                    pnt.Y -= CUBE3D_OFFSET_Y / 2;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eMiddle_Middle_Top:
                    pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eMiddle_Near_Top);
                    pnt.X += CUBE3D_OFFSET_X / 2;
                    pnt.Y -= CUBE3D_OFFSET_Y / 2;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eMiddle_Far_Bot:
                    pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eMiddle_Near_Bot);
                    pnt.X += CUBE3D_OFFSET_X;
                    pnt.Y -= CUBE3D_OFFSET_Y;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eMiddle_Far_Middle:
                    pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eMiddle_Near_Middle);
                    pnt.X += CUBE3D_OFFSET_X;
                    pnt.Y -= CUBE3D_OFFSET_Y;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eMiddle_Far_Top:
                    pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eMiddle_Near_Top);
                    pnt.X += CUBE3D_OFFSET_X;
                    pnt.Y -= CUBE3D_OFFSET_Y;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eRight_Near_Middle:
                    Point rightPnt4 = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Bot);
                    Point lefthPnt4 = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Top);
                    pnt = rightPnt4 + (lefthPnt4 - rightPnt4) / 2;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eRight_Middle_Bot:
                    pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Bot);
                    pnt.X += CUBE3D_OFFSET_X / 2;
                    pnt.Y -= CUBE3D_OFFSET_Y / 2;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eRight_Middle_Middle:
                    pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Middle);
                    pnt.X += CUBE3D_OFFSET_X / 2;
                    pnt.Y -= CUBE3D_OFFSET_Y / 2;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eRight_Middle_Top:
                    pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Top);
                    pnt.X += CUBE3D_OFFSET_X / 2;
                    pnt.Y -= CUBE3D_OFFSET_Y / 2;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eRight_Far_Bot:
                    pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Bot);
                    pnt.X += CUBE3D_OFFSET_X;
                    pnt.Y -= CUBE3D_OFFSET_Y;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eRight_Far_Middle:
                    pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Middle);
                    pnt.X += CUBE3D_OFFSET_X;
                    pnt.Y -= CUBE3D_OFFSET_Y;
                    break;
                case PlateAlignmentControl.e3dCubePnt.eRight_Far_Top:
                    pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Top);
                    pnt.X += CUBE3D_OFFSET_X;
                    pnt.Y -= CUBE3D_OFFSET_Y;
                    break;
                // Only eUndef or an out-of-range cast reaches this branch, since each of the other
                // 27 members has its own case. The point stays (0,0), and the warning goes to
                // McContext's debug output.
                default:
                    StringBuilder builder = new StringBuilder("Warning! Unknown cube point :");
                    builder.Append(cubePnt.ToString());
                    Pelvira.AplicationServices.McContext.DebugOutputMessage(builder.ToString());
                    break;
            }
            return pnt;
        }

        /// <summary>
        /// Static methood calculates plate alignment point.
        /// </summary>
        /// <param name="controlRenderSize">Control render size</param>
        /// <param name="plateViewType">Plate view type</param>
        /// <param name="plateAlignmentPoint">Alignment point type</param>
        /// <param name="is3D">The plate is drawn in 3D</param>
        /// <param name="isCurved">The plate is curved</param>
        /// <returns>Point on control</returns>
        static public Point sGetAlignmentPoint(Size controlRenderSize, KmPlate.OrientationType plateViewType, KmObject.KmAlignmentType plateAlignmentPoint, bool is3D, bool isCurved = false)
        {
            // The result stays (0,0) when the size check fails, when a 2D type has no case, or
            // when a 3D type reaches the default branch.
            Point pnt = new Point(0, 0);

            //Check render width and height
            if (Pelvira.Util.FLE(controlRenderSize.Height, 0) || Pelvira.Util.FLE(controlRenderSize.Width, 0)) { return pnt; }

            // In 3D the nine rectangle types map onto the bottom face of the box. "Top" and
            // "bottom" in their names become far and near in depth. For example, kLeftTop is the
            // far left bottom corner and kCenter is the middle of the bottom face.
            if (is3D)
            {
                switch (plateAlignmentPoint)
                {
                    case KmObject.KmAlignmentType.kLeftBottom: pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Bot); break;
                    // For a 200×100 control this gives (35,65), the hidden far corner where the
                    // dashed edges meet.
                    case KmObject.KmAlignmentType.kLeftTop: pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Far_Bot); break;
                    case KmObject.KmAlignmentType.kLeftMiddle: pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Middle_Bot); break;

                    case KmObject.KmAlignmentType.kTopMiddle: pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eMiddle_Far_Bot); break;
                    case KmObject.KmAlignmentType.kCenter: pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eMiddle_Middle_Bot); break;
                    case KmObject.KmAlignmentType.kBottomMiddle: pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eMiddle_Near_Bot); break;

                    case KmObject.KmAlignmentType.kRightTop: pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Far_Bot); break;
                    case KmObject.KmAlignmentType.kRightMiddle: pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Middle_Bot); break;
                    case KmObject.KmAlignmentType.kRightBottom: pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Bot); break;

                    case KmObject.KmAlignmentType.kCustBottom: pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Bot); break;
                    // isCurved chooses between the middle of the near left vertical edge (Custom)
                    // and the middle of the top left depth edge (Curved). OnRender never passes
                    // it, so there it takes its default of false.
                    case KmObject.KmAlignmentType.kOnCenter: pnt = isCurved ? get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Middle_Top) : get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Middle); break;
                    case KmObject.KmAlignmentType.kCustTop: pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Top); break;

                    // External and internal sit at the far and near ends of the top left depth
                    // edge, with curved kOnCenter halfway between them.
                    case KmObject.KmAlignmentType.kExternal: pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Far_Top); break;
                    case KmObject.KmAlignmentType.kInternal: pnt = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Top); break;
                    default:
                        StringBuilder builder = new StringBuilder("Warning! Uknown plate alignment :");
                        builder.Append(plateAlignmentPoint.ToString());
                        Pelvira.AplicationServices.McContext.DebugOutputMessage(builder.ToString());
                        break;
                }
            }
            else
            {
                // In the Front view the top and bottom lines sit 15 in from the edges. In other
                // views they sit 2.4 × 15 = 36 in, so on a 100-high control the plate spans Y 36
                // to 64 instead of 15 to 85.
                double yOffset = 1;
                if (plateViewType != KmPlate.OrientationType.Front)
                {
                    yOffset = 2.4;  //increase Y offset for top, left, right views
                }



                switch (plateAlignmentPoint)
                {
                    //---------------LEFT POINTS---------------
                    case KmObject.KmAlignmentType.kLeftTop:
                    // The curved and custom types share the rectangle's left column: top positions
                    // here, kOnCenter at the middle, and internal and custom-bottom at the bottom.
                    case KmObject.KmAlignmentType.kExternal:
                    case KmObject.KmAlignmentType.kCustTop:
                        pnt.X = PLATE_LINE_OFFSET;
                        pnt.Y = (yOffset * PLATE_LINE_OFFSET);
                        break;
                    // Height/2 does not depend on yOffset, so the middle row stays centred in
                    // every view.
                    case KmObject.KmAlignmentType.kLeftMiddle:
                    case KmObject.KmAlignmentType.kOnCenter:
                        pnt.X = PLATE_LINE_OFFSET;
                        pnt.Y = controlRenderSize.Height / 2;
                        break;
                    case KmObject.KmAlignmentType.kLeftBottom:
                    case KmObject.KmAlignmentType.kInternal:
                    case KmObject.KmAlignmentType.kCustBottom:
                        pnt.X = PLATE_LINE_OFFSET;
                        pnt.Y = controlRenderSize.Height - (yOffset * PLATE_LINE_OFFSET);
                        break;
                    //---------------CENTER POINTS---------------
                    case KmObject.KmAlignmentType.kTopMiddle:
                        pnt.X = controlRenderSize.Width / 2;
                        pnt.Y = (yOffset * PLATE_LINE_OFFSET);
                        break;
                    case KmObject.KmAlignmentType.kCenter:
                        pnt.X = controlRenderSize.Width / 2;
                        pnt.Y = controlRenderSize.Height / 2;
                        break;
                    case KmObject.KmAlignmentType.kBottomMiddle:
                        pnt.X = controlRenderSize.Width / 2;
                        pnt.Y = controlRenderSize.Height - (yOffset * PLATE_LINE_OFFSET);
                        break;
                    //---------------RIGTH POINTS---------------
                    case KmObject.KmAlignmentType.kRightTop:
                        pnt.X = controlRenderSize.Width - PLATE_LINE_OFFSET;
                        pnt.Y = (yOffset * PLATE_LINE_OFFSET);
                        break;
                    case KmObject.KmAlignmentType.kRightMiddle:
                        pnt.X = controlRenderSize.Width - PLATE_LINE_OFFSET;
                        pnt.Y = controlRenderSize.Height / 2;
                        break;
                    case KmObject.KmAlignmentType.kRightBottom:
                        pnt.X = controlRenderSize.Width - PLATE_LINE_OFFSET;
                        pnt.Y = controlRenderSize.Height - (yOffset * PLATE_LINE_OFFSET);
                        break;
                }
            }



            // On the 2D path, types without a case return (0,0) without a debug message, unlike
            // the 3D default branch.
            return pnt;
        }

    }
}
