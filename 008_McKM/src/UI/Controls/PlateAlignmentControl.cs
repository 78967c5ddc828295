/*
 * Draws a small WPF preview of a plate outline (a flat rectangle, a flat strip broken by a zigzag,
 * or an oblique 3D box) and hosts clickable PlateAlignmentPoint visuals on it so the user can pick
 * an alignment. The contour type and Is3D decide which alignment points exist: their change
 * callbacks call UpdateAlignmentPoints, which swaps the children in the visual and logical trees.
 * OnRender lazily builds three pens from LinesBrush, which the LinesBrush callback resets. It then
 * strokes the outline as solid, dash-dot and dashed geometries and calls Draw on each point. Mouse
 * moves hit-test to toggle the points' hover flag, and a left click copies the hit point's
 * Alignment into PlateAlignment. The static sGetAlignmentPoint and get3dCubePoint turn a render
 * size plus an alignment or grid code into control coordinates measured from PLATE_LINE_OFFSET
 * margins.
 */
using Pelvira;
using Multicad.ApplicationServices;
using Pelvira.Mc3D;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace McKM.UI.Controls
{
    /// <summary>
    /// Derives from FrameworkElement rather than a panel, so the point visuals are attached by hand
    /// and reported back through the two visual-child overrides; if those overrides and
    /// m_AlignmentPoints fell out of step, WPF would not render or hit-test the points.
    /// </summary>
    public class PlateAlignmentControl : FrameworkElement
    {
        public PlateAlignmentControl()
        {
            // Runs while every dependency property is at its default (Is3D false, kRectangular),
            // so a new control starts with the nine rectangular points; later property changes
            // rebuild the set through the change callbacks.
            UpdateAlignmentPoints();
        }

        #region Данные

        /// <summary>
        /// Stroke width shared by the solid, dash-dot and dashed pens built in InitPens.
        /// </summary>
        private const Double PLATE_LINE_THICKNESS = 2.0;
        /// <summary>
        /// Margin between the control edge and the outline; for example, with a 200×120 render size
        /// and the Front view, the flat outline corners land at X 15 and 185, Y 15 and 105.
        /// </summary>
        public const Double PLATE_LINE_OFFSET = 15.0;
        public const Double PLATE_ALIGNMENT_POINT_SIZE = 10.0;
        /// <summary>
        /// Vertical step of the flat zigzag break: the break line starts and ends this far beyond
        /// the top and bottom right corners, and its bends sit this far, or half of it, above and
        /// below the right-side midpoint.
        /// </summary>
        public const Double PLATE_ZIGZAG_OFFSET = 10.0;
        /// <summary>
        /// Horizontal shift from a near box corner to its far counterpart in 3D; OnRender also
        /// reuses it as the sideways swing of the flat zigzag bends. The right near corners are
        /// pulled in by it so the far face still ends at the margin.
        /// </summary>
        public const Double CUBE3D_OFFSET_X = 20.0;
        /// <summary>
        /// Vertical shift from near to far box corners; it is subtracted because WPF Y grows
        /// downward, so the far face is drawn higher than the near one.
        /// </summary>
        public const Double CUBE3D_OFFSET_Y = 20.0;

        /// <summary>
        /// Names the 27 nodes of a 3×3×3 grid over the preview box. The first part picks left,
        /// middle or right along X, the second near, middle or far in depth, and the third bottom,
        /// middle or top. get3dCubePoint derives every node except the four near-face corners from
        /// other nodes.
        /// </summary>
        private enum e3dCubePnt
        {
            /// <summary>
            /// Has no case in get3dCubePoint, so asking for it logs a warning and yields (0,0).
            /// </summary>
            eUndef = 0,
            eLeft_Near_Bot,
            eLeft_Near_Middle,
            eLeft_Near_Top,
            eLeft_Middle_Bot,
            eLeft_Middle_Middle,
            eLeft_Middle_Top,
            eLeft_Far_Bot,
            eLeft_Far_Middle,
            eLeft_Far_Top,

            eMiddle_Near_Bot,
            eMiddle_Near_Middle,
            eMiddle_Near_Top,
            eMiddle_Middle_Bot,
            eMiddle_Middle_Middle,
            eMiddle_Middle_Top,
            eMiddle_Far_Bot,
            eMiddle_Far_Middle,
            eMiddle_Far_Top,

            eRight_Near_Bot,
            eRight_Near_Middle,
            eRight_Near_Top,
            eRight_Middle_Bot,
            eRight_Middle_Middle,
            eRight_Middle_Top,
            eRight_Far_Bot,
            eRight_Far_Middle,
            eRight_Far_Top
        };

        /// <summary>
        /// Point currently flagged IsMouseHover, or null; only OnMouseMove sets or clears it.
        /// </summary>
        private PlateAlignmentPoint m_MouseHoverPnt = null;
        /// <summary>
        /// The three pens are created lazily by InitPens on first render and dropped by ClearPens
        /// when LinesBrush changes, so the next render builds them from the current brush.
        /// </summary>
        private Pen m_SolidLinesPen;
        private Pen m_DashDotLinesPen;
        private Pen m_DashLinesPen;
        /// <summary>
        /// Alignment point visuals currently parented to this control; list order is the visual
        /// child index used by GetVisualChild and the order in which OnRender calls Draw.
        /// </summary>
        private List<PlateAlignmentPoint> m_AlignmentPoints = new List<PlateAlignmentPoint>();

        #endregion


        #region DependencyProperty

        /// <summary>
        /// Тип контура пластины.
        /// </summary>
        public KmContourType PlateContourType
        {
            get => (KmContourType)GetValue(PlateContourTypeProperty);
            set => SetValue(PlateContourTypeProperty, value);
        }
        /// <summary>
        /// Default kRectangular. AffectsRender redraws the outline when the contour changes, and
        /// the callback rebuilds the point set because each contour type offers different
        /// alignments.
        /// </summary>
        public static readonly DependencyProperty PlateContourTypeProperty
            = DependencyProperty.Register("PlateContourType",
                                           typeof(KmContourType),
                                           typeof(PlateAlignmentControl),
                                           new FrameworkPropertyMetadata(KmContourType.kRectangular,
                                                                         FrameworkPropertyMetadataOptions.AffectsRender,
                                                                         on_PlateContourType_Changed));
        /// <summary>
        /// Rebuilds the children right away, so the redraw requested by AffectsRender already finds
        /// the new points.
        /// </summary>
        private static void on_PlateContourType_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((d as PlateAlignmentControl) is PlateAlignmentControl control)
            {
                control.UpdateAlignmentPoints();
            }
        }


        /// <summary>
        /// Тип выравнивания пластины.
        /// </summary>
        public KmObject.KmAlignmentType PlateAlignment
        {
            get => (KmObject.KmAlignmentType)GetValue(PlateAlignmentProperty);
            set => SetValue(PlateAlignmentProperty, value);
        }
        /// <summary>
        /// Holds the chosen alignment; OnMouseLeftButtonDown writes it from the clicked point.
        /// Changing it only requests a redraw and does not rebuild the point set, which depends
        /// only on contour type and Is3D.
        /// </summary>
        public static readonly DependencyProperty PlateAlignmentProperty
            = DependencyProperty.Register("PlateAlignment",
                                           typeof(KmObject.KmAlignmentType),
                                           typeof(PlateAlignmentControl),
                                           new FrameworkPropertyMetadata(KmObject.KmAlignmentType.kUndef,
                                                                         FrameworkPropertyMetadataOptions.AffectsRender));


        /// <summary>
        /// Свойство Ориентация превью пластины.
        /// </summary>
        public KmPlate.OrientationType PlateViewType
        {
            get => (KmPlate.OrientationType)GetValue(PlateViewTypeProperty);
            set => SetValue(PlateViewTypeProperty, value);
        }
        /// <summary>
        /// Read by OnRender for the flat outline: any value other than Front makes
        /// sGetAlignmentPoint pull the top and bottom edges further in. It has no change callback,
        /// so the point set is kept.
        /// </summary>
        public static readonly DependencyProperty PlateViewTypeProperty
            = DependencyProperty.Register("PlateViewType",
                                           typeof(KmPlate.OrientationType),
                                           typeof(PlateAlignmentControl),
                                           new FrameworkPropertyMetadata(KmPlate.OrientationType.Front,
                                                                         FrameworkPropertyMetadataOptions.AffectsRender));


        /// <summary>
        /// Если выравнивание отличается для выделенных объектов.
        /// </summary>
        public Boolean AreAlignmentValuesDifferent
        {
            get => (Boolean)GetValue(AreAlignmentValuesDifferentProperty);
            set => SetValue(AreAlignmentValuesDifferentProperty, value);
        }
        /// <summary>
        /// Only marked AffectsRender: changing it requests a redraw without rebuilding the points.
        /// </summary>
        public static readonly DependencyProperty AreAlignmentValuesDifferentProperty
            = DependencyProperty.Register("AreAlignmentValuesDifferent",
                                           typeof(Boolean),
                                           typeof(PlateAlignmentControl),
                                           new FrameworkPropertyMetadata(false,
                                                                         FrameworkPropertyMetadataOptions.AffectsRender));


        /// <summary>
        /// Свойство "Отображать вид 3d".
        /// </summary>
        public Boolean Is3D
        {
            get => (Boolean)GetValue(Is3DProperty);
            set => SetValue(Is3DProperty, value);
        }
        /// <summary>
        /// Switches between the flat outline and the 3D box; the callback rebuilds the points
        /// because 3D offers a different set per contour, for example kProfileShelf has points only
        /// in 3D.
        /// </summary>
        public static readonly DependencyProperty Is3DProperty
            = DependencyProperty.Register("Is3D",
                                           typeof(Boolean),
                                           typeof(PlateAlignmentControl),
                                           new FrameworkPropertyMetadata(false,
                                                                         FrameworkPropertyMetadataOptions.AffectsRender,
                                                                         on_Is3D_Changed));
        /// <summary>
        /// Same rebuild as for the contour type; AffectsRender then redraws the box or the flat
        /// outline.
        /// </summary>
        private static void on_Is3D_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((d as PlateAlignmentControl) is PlateAlignmentControl control)
            {
                control.UpdateAlignmentPoints();
            }
        }


        /// <summary>
        /// Цвет линий рисования.
        /// </summary>
        public Brush LinesBrush
        {
            get => (Brush)GetValue(LinesBrushProperty);
            set => SetValue(LinesBrushProperty, value);
        }
        /// <summary>
        /// Default is Brushes.Gray. The callback drops the cached pens, and AffectsRender makes the
        /// next OnRender rebuild them with the new brush.
        /// </summary>
        public static readonly DependencyProperty LinesBrushProperty
            = DependencyProperty.Register("LinesBrush",
                                           typeof(Brush),
                                           typeof(PlateAlignmentControl),
                                           new FrameworkPropertyMetadata(Brushes.Gray,
                                                                         FrameworkPropertyMetadataOptions.AffectsRender,
                                                                         on_LinesBrush_Changed));
        private static void on_LinesBrush_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((d as PlateAlignmentControl) is PlateAlignmentControl control)
            {
                control.ClearPens();
            }
        }


        /// <summary>
        /// Свойство "Отображается ли элемент управления из диалога, встроившегося в окно выделенных объектов (on-line), или из обычного диалога - например, диалога создания".
        /// </summary>
        public Boolean InPlaceMode
        {
            get => (Boolean)GetValue(InPlaceModeProperty);
            set => SetValue(InPlaceModeProperty, value);
        }
        /// <summary>
        /// Changing it only requests a redraw; the point set is not rebuilt.
        /// </summary>
        public static readonly DependencyProperty InPlaceModeProperty
            = DependencyProperty.Register("InPlaceMode",
                                           typeof(Boolean),
                                           typeof(PlateAlignmentControl),
                                           new FrameworkPropertyMetadata(false,
                                                                         FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion


        #region Функции, переопределяемые из FrameworkElement

        /// <summary>
        /// Количество вложенных визуальных элементов.
        /// </summary>
        protected override int VisualChildrenCount
            => m_AlignmentPoints.Count;


        /// <summary>
        /// Геттер вложенного визуального элемента по индексу.
        /// </summary>
        protected override Visual GetVisualChild(Int32 index)
        {
            // Guards the index so WPF asking outside 0..Count-1 gets null instead of an exception
            // from the list indexer.
            if (index >= 0 && index < m_AlignmentPoints.Count)
                return m_AlignmentPoints[index];
            return null;
        }


        /// <summary>
        /// Обработка движения мыши.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point mouse_pnt = e.GetPosition(this);

            // Hit-tests the whole control. Because OnRender fills the full area with a transparent
            // brush, a miss on the points normally returns this control rather than null, which
            // lets the clearing branch below run.
            HitTestResult hit = VisualTreeHelper.HitTest(this, mouse_pnt);

            // With no hit at all, the current hover state is left as it is.
            if (null == hit)
                return;

            // Only a hit whose topmost visual is a PlateAlignmentPoint counts as hovering a point.
            var hoverPnt = hit.VisualHit as PlateAlignmentPoint;

            if (null != hoverPnt)
            {
                // Clears the previous point first so at most one point is flagged; when the mouse
                // stays on the same point, that point is cleared and set again in turn.
                if (null != m_MouseHoverPnt)
                    m_MouseHoverPnt.IsMouseHover = false;

                m_MouseHoverPnt = hoverPnt;
                m_MouseHoverPnt.IsMouseHover = true;
                return;
            }
            // Pointer is over the background or another visual, so the highlight is removed.
            if (null != m_MouseHoverPnt)
            {
                m_MouseHoverPnt.IsMouseHover = false;
                m_MouseHoverPnt = null;
            }
        }


        /// <summary>
        /// Левый клик.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Point mouse_pnt = e.GetPosition(this);

            HitTestResult hit = VisualTreeHelper.HitTest(this, mouse_pnt);
            if (null == hit)
                return;

            // Clicks that do not land on an alignment point leave PlateAlignment unchanged.
            if ((hit.VisualHit as PlateAlignmentPoint) is PlateAlignmentPoint alignment_point)
            {
                // Goes through SetValue, so AffectsRender schedules a redraw and anything bound to
                // the property sees the new alignment.
                PlateAlignment = alignment_point.Alignment;
            }
        }


        /// <summary>
        /// Перерисовать компонент управления.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Nothing to draw with a null context.
            if (null == drawingContext)
                return;

            var render_size = RenderSize;
            // Skips drawing when Util.FLE holds for the height or width against 0.0;
            // sGetAlignmentPoint applies the same test and would return (0,0) for every point.
            if (Util.FLE(render_size.Height, 0.0) || Util.FLE(render_size.Width, 0.0))
                return;

            // Filling the whole area with a Transparent rather than null brush makes every pixel
            // hit-testable, so mouse events and VisualTreeHelper.HitTest reach this control
            // between the points.
            drawingContext.DrawRectangle(new SolidColorBrush(Colors.Transparent), null, new Rect(0.0, 0.0, render_size.Width, render_size.Height));

            // Pens must exist before the DrawGeometry calls below; InitPens only creates those
            // that ClearPens reset or that were never built.
            InitPens();

            // Figures are sorted by line style: solid for visible edges, dash-dot for the zigzag
            // centre line, dashed for hidden 3D edges; a geometry left empty is not drawn.
            PathGeometry solid_lines_geometry = new PathGeometry();
            PathGeometry dashdot_lines_geometry = new PathGeometry();
            PathGeometry dash_lines_geometry = new PathGeometry();
            

            if (Is3D)
            {
                // Corners of the box: with a 200×120 render size the near face spans X 15..165 and
                // Y 35..105, and each far corner is its near one shifted by (+20, −20), so
                // right_far_top is (185, 15).
                var left_near_bot = get3dCubePoint(render_size, e3dCubePnt.eLeft_Near_Bot);
                var left_near_top = get3dCubePoint(render_size, e3dCubePnt.eLeft_Near_Top);
                var left_far_bot = get3dCubePoint(render_size, e3dCubePnt.eLeft_Far_Bot);
                var left_far_top = get3dCubePoint(render_size, e3dCubePnt.eLeft_Far_Top);
                var right_near_bot = get3dCubePoint(render_size, e3dCubePnt.eRight_Near_Bot);
                var right_near_top = get3dCubePoint(render_size, e3dCubePnt.eRight_Near_Top);
                var right_far_bot = get3dCubePoint(render_size, e3dCubePnt.eRight_Far_Bot);
                var right_far_top = get3dCubePoint(render_size, e3dCubePnt.eRight_Far_Top);
                

                // Solid outline of the right side face: right near bottom, up to near top, back to
                // far top, down to far bottom and back to the start.
                PathFigure left_near_pnts_figure = new PathFigure();
                left_near_pnts_figure.StartPoint = right_near_bot;
                left_near_pnts_figure.Segments.Add(new LineSegment(right_near_top, true));
                left_near_pnts_figure.Segments.Add(new LineSegment(right_far_top, true));
                left_near_pnts_figure.Segments.Add(new LineSegment(right_far_bot, true));
                left_near_pnts_figure.Segments.Add(new LineSegment(right_near_bot, true));

                // Top face: from the right far corner across the back edge, along the left top
                // edge to the front, then the front top edge; its fourth side is already in the
                // previous figure.
                PathFigure right_far_pnts_figure = new PathFigure();
                right_far_pnts_figure.StartPoint = right_far_top;
                right_far_pnts_figure.Segments.Add(new LineSegment(left_far_top, true));
                right_far_pnts_figure.Segments.Add(new LineSegment(left_near_top, true));
                right_far_pnts_figure.Segments.Add(new LineSegment(right_near_top, true));

                // Visible front edges not yet drawn: the left front vertical and the front bottom
                // edge.
                PathFigure right_near_pnts_figure = new PathFigure();
                right_near_pnts_figure.StartPoint = left_near_top;
                right_near_pnts_figure.Segments.Add(new LineSegment(left_near_bot, true));
                right_near_pnts_figure.Segments.Add(new LineSegment(right_near_bot, true));

                solid_lines_geometry.Figures.Add(left_near_pnts_figure);
                solid_lines_geometry.Figures.Add(right_far_pnts_figure);
                solid_lines_geometry.Figures.Add(right_near_pnts_figure);


                // Edges hidden behind the box go into the dashed geometry: the back-left vertical
                // and the left bottom edge, meeting at left_far_bot.
                PathFigure left_far_top_left_near_bot_figure = new PathFigure();
                left_far_top_left_near_bot_figure.StartPoint = left_far_top;
                left_far_top_left_near_bot_figure.Segments.Add(new LineSegment(left_far_bot, true));
                left_far_top_left_near_bot_figure.Segments.Add(new LineSegment(left_near_bot, true));

                // Back bottom edge, the third hidden edge leaving left_far_bot.
                PathFigure left_far_bot_right_far_bot_figure = new PathFigure();
                left_far_bot_right_far_bot_figure.StartPoint = left_far_bot;
                left_far_bot_right_far_bot_figure.Segments.Add(new LineSegment(right_far_bot, true));
                
                dash_lines_geometry.Figures.Add(left_far_top_left_near_bot_figure);
                dash_lines_geometry.Figures.Add(left_far_bot_right_far_bot_figure);
            }
            else
            {
                // Is3D is false in this branch, so these calls use the flat layout, where
                // PlateViewType sets how far the top and bottom edges sit from the control's
                // edges.
                Point left_top_pnt = sGetAlignmentPoint(render_size, PlateViewType, KmObject.KmAlignmentType.kLeftTop, Is3D);
                Point left_bot_pnt = sGetAlignmentPoint(render_size, PlateViewType, KmObject.KmAlignmentType.kLeftBottom, Is3D);
                Point right_top_pnt = sGetAlignmentPoint(render_size, PlateViewType, KmObject.KmAlignmentType.kRightTop, Is3D);
                Point right_bot_pnt = sGetAlignmentPoint(render_size, PlateViewType, KmObject.KmAlignmentType.kRightBottom, Is3D);

                // Zigzag contours get a centre line and a break on the right instead of a closed
                // rectangle; every other contour type, kProfileShelf included, takes the plain
                // rectangle.
                if (PlateContourType == KmContourType.kZigzag)
                {
                    // Midpoints of the left and right sides, found as the start point plus half
                    // the difference vector.
                    Point middle_left = left_top_pnt + (left_bot_pnt - left_top_pnt) / 2;
                    Point middle_right = right_top_pnt + (right_bot_pnt - right_top_pnt) / 2;

                    // Dash-dot centre line across the plate between those midpoints.
                    PathFigure middle_line_pnts_figure = new PathFigure();
                    middle_line_pnts_figure.StartPoint = middle_left;
                    middle_line_pnts_figure.Segments.Add(new LineSegment(middle_right, true));
                    dashdot_lines_geometry.Figures.Add(middle_line_pnts_figure);

                    // Top, left and bottom edges as one open polyline; the right side is replaced
                    // by the zigzag break.
                    PathFigure side_line_pnts_figure = new PathFigure();
                    side_line_pnts_figure.StartPoint = right_top_pnt;
                    side_line_pnts_figure.Segments.Add(new LineSegment(left_top_pnt, true));
                    side_line_pnts_figure.Segments.Add(new LineSegment(left_bot_pnt, true));
                    side_line_pnts_figure.Segments.Add(new LineSegment(right_bot_pnt, true));
                    solid_lines_geometry.Figures.Add(side_line_pnts_figure);

                    //рисование зигзагов
                    PathFigure zigzag_line_pnts_figure = new PathFigure();
                    // The break starts PLATE_ZIGZAG_OFFSET above the top right corner, so it
                    // overshoots the outline before running down the right side.
                    zigzag_line_pnts_figure.StartPoint = new Point(right_top_pnt.X, right_top_pnt.Y - PLATE_ZIGZAG_OFFSET);
                    zigzag_line_pnts_figure.Segments.Add(new LineSegment(right_top_pnt, true));

                    // Bends relative to middle_right, in (X, Y): (0, −10), (−20, −5), (+20, +5),
                    // (0, +10), giving a Z-shaped break around the centre line.
                    Point zz_start_pnt = middle_right;
                    Point pnt1 = zz_start_pnt;
                    pnt1.Y -= PLATE_ZIGZAG_OFFSET;
                    Point pnt2 = zz_start_pnt;
                    pnt2.Y -= PLATE_ZIGZAG_OFFSET / 2;
                    pnt2.X -= CUBE3D_OFFSET_X;
                    Point pnt3 = zz_start_pnt;
                    pnt3.Y += PLATE_ZIGZAG_OFFSET / 2;
                    pnt3.X += CUBE3D_OFFSET_X;
                    Point pnt4 = zz_start_pnt;
                    pnt4.Y += PLATE_ZIGZAG_OFFSET;

                    zigzag_line_pnts_figure.Segments.Add(new LineSegment(pnt1, true));
                    zigzag_line_pnts_figure.Segments.Add(new LineSegment(pnt2, true));
                    zigzag_line_pnts_figure.Segments.Add(new LineSegment(pnt3, true));
                    zigzag_line_pnts_figure.Segments.Add(new LineSegment(pnt4, true));

                    // Ends PLATE_ZIGZAG_OFFSET below the bottom right corner, mirroring the start.
                    zigzag_line_pnts_figure.Segments.Add(new LineSegment(new Point(right_bot_pnt.X, right_bot_pnt.Y + PLATE_ZIGZAG_OFFSET), true));
                    solid_lines_geometry.Figures.Add(zigzag_line_pnts_figure);
                    //рисование зигзагов
                }
                else
                {
                    // Closed four-sided outline; IsClosed adds the edge from right_top back to
                    // left_top.
                    PathFigure pnts_figure = new PathFigure();
                    pnts_figure.StartPoint = left_top_pnt;

                    pnts_figure.Segments.Add(new LineSegment(left_bot_pnt, true));
                    pnts_figure.Segments.Add(new LineSegment(right_bot_pnt, true));
                    pnts_figure.Segments.Add(new LineSegment(right_top_pnt, true));
                    pnts_figure.IsClosed = true;

                    solid_lines_geometry.Figures.Add(pnts_figure);
                }
            }



            // Only non-empty geometries are stroked, each with its own pen and no fill; in 2D the
            // dashed one stays empty, and the dash-dot one is filled only for zigzag.
            if (null != solid_lines_geometry.Figures && solid_lines_geometry.Figures.Count > 0)
            {
                drawingContext.DrawGeometry(null, m_SolidLinesPen, solid_lines_geometry);
            }
            if (null != dashdot_lines_geometry.Figures && dashdot_lines_geometry.Figures.Count > 0)
            {
                drawingContext.DrawGeometry(null, m_DashDotLinesPen, dashdot_lines_geometry);
            }
            if (null != dash_lines_geometry.Figures && dash_lines_geometry.Figures.Count > 0)
            {
                drawingContext.DrawGeometry(null, m_DashLinesPen, dash_lines_geometry);
            }

            // Points are drawn after the outline on every render pass; as visual children of this
            // control they are also rendered and hit-tested above its own drawing.
            foreach (var alignment_point in m_AlignmentPoints)
            {
                if (null != alignment_point)
                {
                    alignment_point.Draw();
                }
            }
        }

        #endregion


        #region Функции

        /// <summary>
        /// Replaces the alignment point children with the set for the current Is3D and
        /// PlateContourType. It is public and is called from the constructor and both change
        /// callbacks.
        /// </summary>
        public void UpdateAlignmentPoints()
        {
            // Old points are detached from the visual and logical trees before the list is
            // cleared; once the references are gone they could no longer be removed, and the old
            // visuals would stay parented to this control.
            foreach (var alignment_point in m_AlignmentPoints)
            {
                if (null != alignment_point)
                {
                    RemoveVisualChild(alignment_point);
                    RemoveLogicalChild(alignment_point);
                }
            }
            // The list is emptied before refilling, so each call leaves exactly one set and never
            // duplicates.
            m_AlignmentPoints.Clear();


            // 3D sets: kProfileShelf gets kCustBottom, kOnCenter and kCustTop; kRectangular gets
            // the nine grid positions; kZigzag gets kInternal, kOnCenter and kExternal. Any other
            // contour type leaves the list empty.
            if (Is3D)
            {
                if (PlateContourType == KmContourType.kProfileShelf)
                {
                    // kProfileShelf points exist only in 3D; the flat branch below has no case for
                    // it.
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kCustBottom));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kOnCenter));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kCustTop));
                }
                else if (PlateContourType == KmContourType.kRectangular)
                {
                    // Nine positions in column order (left, middle, right), each from top to
                    // bottom; this is also their visual child order.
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
                else if (PlateContourType == KmContourType.kZigzag)
                {
                    // Same three points as the flat zigzag set; in 3D sGetAlignmentPoint places
                    // them on the left side of the box.
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kInternal));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kOnCenter));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kExternal));
                }
            }
            else
            {
                // Flat sets: only kZigzag and kRectangular have points, so a kProfileShelf plate
                // shows none until Is3D is set.
                if (PlateContourType == KmContourType.kZigzag)
                {
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kInternal));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kOnCenter));
                    m_AlignmentPoints.Add(new PlateAlignmentPoint(this, KmObject.KmAlignmentType.kExternal));
                }
                else if (PlateContourType == KmContourType.kRectangular)
                {
                    // Same nine positions and order as in 3D.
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

            // Each new point is parented to this control; WPF needs AddVisualChild alongside the
            // VisualChildrenCount and GetVisualChild overrides to render and hit-test it.
            foreach (var alignment_point in m_AlignmentPoints)
            {
                if (null != alignment_point)
                {
                    AddLogicalChild(alignment_point);
                    AddVisualChild(alignment_point);
                }
            }
        }


        /// <summary>
        /// Only nulls the cached pens; the next InitPens call rebuilds them.
        /// </summary>
        private void ClearPens()
        {
            m_SolidLinesPen = null;
            m_DashDotLinesPen = null;
            m_DashLinesPen = null;
        }


        /// <summary>
        /// Builds each missing pen from the current LinesBrush at PLATE_LINE_THICKNESS; existing
        /// pens are reused across renders.
        /// </summary>
        private void InitPens()
        {
            if (null == m_SolidLinesPen)
            {
                m_SolidLinesPen = new Pen(LinesBrush, PLATE_LINE_THICKNESS);
                // A frozen pen is read-only and cheaper to draw with; CanFreeze is false when the
                // brush cannot be frozen, in which case the pen stays mutable.
                if (m_SolidLinesPen.CanFreeze)
                    m_SolidLinesPen.Freeze();
            }

            if (null == m_DashDotLinesPen)
            {
                m_DashDotLinesPen = new Pen(LinesBrush, PLATE_LINE_THICKNESS);
                m_DashDotLinesPen.DashStyle = DashStyles.DashDot;
                if (m_DashDotLinesPen.CanFreeze)
                    m_DashDotLinesPen.Freeze();
            }

            if (null == m_DashLinesPen)
            {
                m_DashLinesPen = new Pen(LinesBrush, PLATE_LINE_THICKNESS);
                m_DashLinesPen.DashStyle = DashStyles.Dash;
                if (m_DashLinesPen.CanFreeze)
                    m_DashLinesPen.Freeze();
            }
        }


        /// <summary>
        /// Returns the control coordinate of one box grid node. The four near-face corners come
        /// straight from the render size and margins. Every other node is built by recursive calls
        /// on those corners, either as a midpoint or by adding a half or full (CUBE3D_OFFSET_X,
        /// −CUBE3D_OFFSET_Y) depth shift. The recursion is at most three calls deep and has no
        /// cycles.
        /// </summary>
        private static Point get3dCubePoint(Size controlRenderSize, e3dCubePnt cubePnt)
        {
            // Stays (0,0) for a code with no case.
            Point result = new Point(0.0, 0.0);

            switch (cubePnt)
            {
                case e3dCubePnt.eLeft_Near_Bot:
                    {
                        // Near bottom-left corner: for height 120 it is (15, 105).
                        result.X = PLATE_LINE_OFFSET;
                        result.Y = controlRenderSize.Height - PLATE_LINE_OFFSET;
                    }
                    break;
                case e3dCubePnt.eLeft_Near_Top:
                    {
                        result.X = PLATE_LINE_OFFSET;
                        // The top of the near face is fixed at 2×15+5 = 35 from the top, whatever
                        // the height, leaving room for the far face, shifted up by
                        // CUBE3D_OFFSET_Y, to end at Y 15.
                        result.Y = 2 * PLATE_LINE_OFFSET + 5;
                    }
                    break;
                case e3dCubePnt.eRight_Near_Bot:
                    {
                        // The right edge is pulled in by CUBE3D_OFFSET_X, so the far face, shifted
                        // right by the same amount, ends at Width − PLATE_LINE_OFFSET.
                        result.X = controlRenderSize.Width - PLATE_LINE_OFFSET - CUBE3D_OFFSET_X;
                        result.Y = controlRenderSize.Height - PLATE_LINE_OFFSET;
                    }
                    break;
                case e3dCubePnt.eRight_Near_Top:
                    {
                        result.X = controlRenderSize.Width - PLATE_LINE_OFFSET - CUBE3D_OFFSET_X;
                        result.Y = 2 * PLATE_LINE_OFFSET + 5;
                    }
                    break;

                // Midpoint of the left front vertical: for height 120, between (15, 105) and (15,
                // 35) is (15, 70).
                case e3dCubePnt.eLeft_Near_Middle:
                    {
                        var left_bot = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Bot);
                        var left_top = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Top);

                        result = left_bot + ((left_top - left_bot) / 2);
                    }
                    break;
                // The Middle-depth nodes shift their near node by half the depth offset, (+10,
                // −10).
                case e3dCubePnt.eLeft_Middle_Bot:
                    {
                        result = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Bot);
                        result.X += CUBE3D_OFFSET_X / 2;
                        result.Y -= CUBE3D_OFFSET_Y / 2;
                    }
                    break;
                case e3dCubePnt.eLeft_Middle_Middle:
                    {
                        result = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Middle);
                        result.X += CUBE3D_OFFSET_X / 2;
                        result.Y -= CUBE3D_OFFSET_Y / 2;
                    }
                    break;
                case e3dCubePnt.eLeft_Middle_Top:
                    {
                        result = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Top);
                        result.X += CUBE3D_OFFSET_X / 2;
                        result.Y -= CUBE3D_OFFSET_Y / 2;
                    }
                    break;
                // The Far nodes shift by the full offset, (+20, −20).
                case e3dCubePnt.eLeft_Far_Bot:
                    {
                        result = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Bot);
                        result.X += CUBE3D_OFFSET_X;
                        result.Y -= CUBE3D_OFFSET_Y;
                    }
                    break;
                case e3dCubePnt.eLeft_Far_Middle:
                    {
                        result = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Middle);
                        result.X += CUBE3D_OFFSET_X;
                        result.Y -= CUBE3D_OFFSET_Y;
                    }
                    break;
                case e3dCubePnt.eLeft_Far_Top:
                    {
                        result = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Top);
                        result.X += CUBE3D_OFFSET_X;
                        result.Y -= CUBE3D_OFFSET_Y;
                    }
                    break;


                // Middle-column nodes on the near face are midpoints between the matching left and
                // right corners.
                case e3dCubePnt.eMiddle_Near_Bot:
                    {
                        var left_bot = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Bot);
                        var right_bot = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Bot);

                        result = left_bot + ((right_bot - left_bot) / 2);
                    }
                    break;
                // Centre of the near face, as the midpoint of its bottom-left to top-right
                // diagonal: for 200×120, between (15, 105) and (165, 35) is (90, 70).
                case e3dCubePnt.eMiddle_Near_Middle:
                    {
                        var left_bot = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Bot);
                        var right_top = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Top);

                        result = left_bot + ((right_top - left_bot) / 2);
                    }
                    break;
                case e3dCubePnt.eMiddle_Near_Top:
                    {
                        var left_top = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Top);
                        var right_top = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Top);

                        result = left_top + ((right_top - left_top) / 2);
                    }
                    break;
                case e3dCubePnt.eMiddle_Middle_Bot:
                    {
                        result = get3dCubePoint(controlRenderSize, e3dCubePnt.eMiddle_Near_Bot);
                        result.X += CUBE3D_OFFSET_X / 2;
                        result.Y -= CUBE3D_OFFSET_Y / 2;
                    }
                    break;
                case e3dCubePnt.eMiddle_Middle_Middle:
                    {
                        result = get3dCubePoint(controlRenderSize, e3dCubePnt.eMiddle_Near_Middle);
                        result.X += CUBE3D_OFFSET_X / 2;
                        result.Y -= CUBE3D_OFFSET_Y / 2;
                    }
                    break;
                case e3dCubePnt.eMiddle_Middle_Top:
                    {
                        result = get3dCubePoint(controlRenderSize, e3dCubePnt.eMiddle_Near_Top);
                        result.X += CUBE3D_OFFSET_X / 2;
                        result.Y -= CUBE3D_OFFSET_Y / 2;
                    }
                    break;
                case e3dCubePnt.eMiddle_Far_Bot:
                    {
                        result = get3dCubePoint(controlRenderSize, e3dCubePnt.eMiddle_Near_Bot);
                        result.X += CUBE3D_OFFSET_X;
                        result.Y -= CUBE3D_OFFSET_Y;
                    }
                    break;
                case e3dCubePnt.eMiddle_Far_Middle:
                    {
                        result = get3dCubePoint(controlRenderSize, e3dCubePnt.eMiddle_Near_Middle);
                        result.X += CUBE3D_OFFSET_X;
                        result.Y -= CUBE3D_OFFSET_Y;
                    }
                    break;
                case e3dCubePnt.eMiddle_Far_Top:
                    {
                        result = get3dCubePoint(controlRenderSize, e3dCubePnt.eMiddle_Near_Top);
                        result.X += CUBE3D_OFFSET_X;
                        result.Y -= CUBE3D_OFFSET_Y;
                    }
                    break;


                // Right-column nodes repeat the left-column pattern on the right edge.
                case e3dCubePnt.eRight_Near_Middle:
                    {
                        var right_bot = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Bot);
                        var right_top = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Top);

                        result = right_bot + ((right_top - right_bot) / 2);
                    }
                    break;
                case e3dCubePnt.eRight_Middle_Bot:
                    {
                        result = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Bot);
                        result.X += CUBE3D_OFFSET_X / 2;
                        result.Y -= CUBE3D_OFFSET_Y / 2;
                    }
                    break;
                case e3dCubePnt.eRight_Middle_Middle:
                    {
                        result = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Middle);
                        result.X += CUBE3D_OFFSET_X / 2;
                        result.Y -= CUBE3D_OFFSET_Y / 2;
                    }
                    break;
                case e3dCubePnt.eRight_Middle_Top:
                    {
                        result = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Top);
                        result.X += CUBE3D_OFFSET_X / 2;
                        result.Y -= CUBE3D_OFFSET_Y / 2;
                    }
                    break;
                case e3dCubePnt.eRight_Far_Bot:
                    {
                        result = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Bot);
                        result.X += CUBE3D_OFFSET_X;
                        result.Y -= CUBE3D_OFFSET_Y;
                    }
                    break;
                case e3dCubePnt.eRight_Far_Middle:
                    {
                        result = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Middle);
                        result.X += CUBE3D_OFFSET_X;
                        result.Y -= CUBE3D_OFFSET_Y;
                    }
                    break;
                case e3dCubePnt.eRight_Far_Top:
                    {
                        result = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Top);
                        result.X += CUBE3D_OFFSET_X;
                        result.Y -= CUBE3D_OFFSET_Y;
                    }
                    break;
                // Unmatched codes, such as eUndef, are reported through
                // McContext.DebugOutputMessage and return (0,0).
                default:
                    {
                        var sb = new StringBuilder("Warning! Unknown cube point :");
                        sb.Append(cubePnt.ToString());
                        McContext.DebugOutputMessage(sb.ToString());
                    }
                    break;
            }

            return result;
        }


        /// <summary>
        /// Получить точку выравнивания для заданного варианта выравнивания.
        /// </summary>
        public static Point sGetAlignmentPoint(Size controlRenderSize, KmPlate.OrientationType plateViewType, KmObject.KmAlignmentType plateAlignmentPoint, Boolean is3D, bool isCurved = false, bool inPlaceMode = false)
        {
            // Maps an alignment type to its position in the preview for the given size, view and
            // mode; OnRender uses it for the flat outline corners.
            Point result = new Point(0.0, 0.0);

            // A non-positive size, by the Util.FLE test, gives (0,0) for every alignment.
            if (Util.FLE(controlRenderSize.Height, 0.0) || Util.FLE(controlRenderSize.Width, 0.0))
                return result;

            // In 3D the orientation is ignored, and each alignment picks a node of the box grid.
            if (is3D)
            {
                switch (plateAlignmentPoint)
                {
                    // For the nine rectangular alignments, inPlaceMode picks the face. With it,
                    // the points sit on the far vertical face, with Bottom, Middle and Top kept.
                    // Without it, they lie on the bottom face, where Bottom, Middle and Top become
                    // Near, Middle and Far depth; for example kLeftTop becomes eLeft_Far_Bot.
                    case KmObject.KmAlignmentType.kLeftBottom:
                        if (inPlaceMode)
                        {
                            result = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Far_Bot);
                        }
                        else
                        {
                            result = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Bot);
                        }
                        break;
                    case KmObject.KmAlignmentType.kLeftTop:
                        if (inPlaceMode)
                        {
                            result = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Far_Top);
                        }
                        else
                        {
                            result = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Far_Bot);
                        }
                        break;
                    case KmObject.KmAlignmentType.kLeftMiddle:
                        if (inPlaceMode)
                        {
                            result = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Far_Middle);
                        }
                        else
                        {
                            result = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Middle_Bot);
                        }
                        break;
                    case KmObject.KmAlignmentType.kTopMiddle:
                        if (inPlaceMode)
                        {
                            result = get3dCubePoint(controlRenderSize, e3dCubePnt.eMiddle_Far_Top);
                        }
                        else
                        {
                            result = get3dCubePoint(controlRenderSize, e3dCubePnt.eMiddle_Far_Bot);
                        }
                        break;
                    case KmObject.KmAlignmentType.kCenter:
                        if (inPlaceMode)
                        {
                            result = get3dCubePoint(controlRenderSize, e3dCubePnt.eMiddle_Far_Middle);
                        }
                        else
                        {
                            result = get3dCubePoint(controlRenderSize, e3dCubePnt.eMiddle_Middle_Bot);
                        }
                        break;
                    case KmObject.KmAlignmentType.kBottomMiddle:
                        if (inPlaceMode)
                        {
                            result = get3dCubePoint(controlRenderSize, e3dCubePnt.eMiddle_Far_Bot);
                        }
                        else
                        {
                            result = get3dCubePoint(controlRenderSize, e3dCubePnt.eMiddle_Near_Bot);
                        }
                        break;
                    case KmObject.KmAlignmentType.kRightTop:
                        if (inPlaceMode)
                        {
                            result = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Far_Top);
                        }
                        else
                        {
                            result = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Far_Bot);
                        }
                        break;
                    case KmObject.KmAlignmentType.kRightMiddle:
                        if (inPlaceMode)
                        {
                            result = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Far_Middle);
                        }
                        else
                        {
                            result = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Middle_Bot);
                        }
                        break;
                    case KmObject.KmAlignmentType.kRightBottom:
                        if (inPlaceMode)
                        {
                            result = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Far_Bot);
                        }
                        else
                        {
                            result = get3dCubePoint(controlRenderSize, e3dCubePnt.eRight_Near_Bot);
                        }
                        break;

                    // The remaining alignments ignore inPlaceMode and sit on the left side of the
                    // box: kCustBottom at the far bottom corner, kCustTop at the near bottom
                    // corner, kExternal at the far top and kInternal at the near top.
                    case KmObject.KmAlignmentType.kCustBottom:
                        result = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Far_Bot);
                        break;
                    case KmObject.KmAlignmentType.kOnCenter:
                        {
                            // isCurved only moves kOnCenter between the top and the bottom of the
                            // middle-depth left vertical.
                            if (isCurved)
                            {
                                //Пока никакой разницы, точку на контуре выбрал из-за того, что левее ставится кубик "От центра", и по нему лучше видно,
                                //что это выравнивание, а не выбран ZigZag.
                                result = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Middle_Top);
                            }
                            else
                            {
                                result = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Middle_Bot);
                            }
                        }
                        break;
                    case KmObject.KmAlignmentType.kCustTop:
                        result = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Bot);
                        break;
                    case KmObject.KmAlignmentType.kExternal:
                        result = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Far_Top);
                        break;
                    case KmObject.KmAlignmentType.kInternal:
                        result = get3dCubePoint(controlRenderSize, e3dCubePnt.eLeft_Near_Top);
                        break;

                    default:
                        {
                            var sb = new StringBuilder("Warning! Uknown plate alignment :");
                            sb.Append(plateAlignmentPoint.ToString());
                        }
                        break;
                }

                // Any alignment without a case, kUndef among them, comes back as (0,0).
                return result;
            }

            // Flat layout: the top and bottom edges sit VIEW_Y_OFFSET_FACTOR × PLATE_LINE_OFFSET
            // from the control's edges.
            double VIEW_Y_OFFSET_FACTOR = 1;

            // Every view other than Front draws a thinner plate: with height 120, Front puts the
            // edges at Y 15 and 105, while any other view puts them at 36 and 84.
            if (plateViewType != KmPlate.OrientationType.Front)
                VIEW_Y_OFFSET_FACTOR = 2.4;

            // X is PLATE_LINE_OFFSET, half the width, or the width minus the offset; Y is the top
            // edge, half the height, or the bottom edge.
            switch (plateAlignmentPoint)
            {
                // kExternal and kCustTop share the top-left corner, so the zigzag and custom
                // points line up along the left side.
                case KmObject.KmAlignmentType.kLeftTop:
                case KmObject.KmAlignmentType.kExternal:
                case KmObject.KmAlignmentType.kCustTop:
                    {
                        result.X = PLATE_LINE_OFFSET;
                        result.Y = VIEW_Y_OFFSET_FACTOR * PLATE_LINE_OFFSET;
                    }
                    break;

                // kOnCenter sits at the left midpoint, which is where the zigzag's dash-dot centre
                // line starts.
                case KmObject.KmAlignmentType.kLeftMiddle:
                case KmObject.KmAlignmentType.kOnCenter:
                    {
                        result.X = PLATE_LINE_OFFSET;
                        result.Y = controlRenderSize.Height / 2.0;
                    }
                    break;

                // kInternal and kCustBottom share the bottom-left corner.
                case KmObject.KmAlignmentType.kLeftBottom:
                case KmObject.KmAlignmentType.kInternal:
                case KmObject.KmAlignmentType.kCustBottom:
                    {
                        result.X = PLATE_LINE_OFFSET;
                        result.Y = controlRenderSize.Height - VIEW_Y_OFFSET_FACTOR * PLATE_LINE_OFFSET;
                    }
                    break;

                case KmObject.KmAlignmentType.kTopMiddle:
                    {
                        result.X = controlRenderSize.Width / 2.0;
                        result.Y = VIEW_Y_OFFSET_FACTOR * PLATE_LINE_OFFSET;
                    }
                    break;

                case KmObject.KmAlignmentType.kCenter:
                    {
                        result.X = controlRenderSize.Width / 2.0;
                        result.Y = controlRenderSize.Height / 2.0;
                    }
                    break;

                case KmObject.KmAlignmentType.kBottomMiddle:
                    {
                        result.X = controlRenderSize.Width / 2.0;
                        result.Y = controlRenderSize.Height - VIEW_Y_OFFSET_FACTOR * PLATE_LINE_OFFSET;
                    }
                    break;

                case KmObject.KmAlignmentType.kRightTop:
                    {
                        result.X = controlRenderSize.Width - PLATE_LINE_OFFSET;
                        result.Y = VIEW_Y_OFFSET_FACTOR * PLATE_LINE_OFFSET;
                    }
                    break;

                case KmObject.KmAlignmentType.kRightMiddle:
                    {
                        result.X = controlRenderSize.Width - PLATE_LINE_OFFSET;
                        result.Y = controlRenderSize.Height / 2.0;
                    }
                    break;

                case KmObject.KmAlignmentType.kRightBottom:
                    {
                        result.X = controlRenderSize.Width - PLATE_LINE_OFFSET;
                        result.Y = controlRenderSize.Height - VIEW_Y_OFFSET_FACTOR * PLATE_LINE_OFFSET;
                    }
                    break;
            }


            // Alignments with no case in the flat switch, kUndef among them, return the initial
            // (0,0).
            return result;
        }

        #endregion

    } // Конец PlateAlignmentControl
} // Конец McKM.UI.Controls
