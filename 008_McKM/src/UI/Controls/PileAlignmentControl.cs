/*
 * Draws a pile outline as a square with a cross through it and hosts five marker visuals, one per
 * alignment, which the user hovers and clicks to pick the PileAlignment value. Every position
 * comes from sGetAlignmentPoint, which both OnRender and each PileAlignmentPoint.Draw call with
 * the current RenderSize, so the outline, cross and markers stay lined up. The markers live in
 * m_AlignmentPoints, which is also the visual child collection WPF walks, so UpdateAlignmentPoints
 * must run before rendering or hit testing; the constructor calls it. The mouse handlers hit-test
 * into that collection to update the hover state and the selected alignment.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace McKM.UI.Controls
{
    public class PileAlignmentControl : FrameworkElement
    {
        #region Константы

        /// <summary>
        /// Pen width of the square outline; the cross lines use a fixed width of 2 instead.
        /// </summary>
        private const double PILE_LINE_THICKNESS = 4;
        /// <summary>
        /// How far each edge point sits inside the square's side, and also how far the cross lines
        /// stick out past the outline.
        /// </summary>
        public const double PILE_LINE_OFFSET = 15;
        /// <summary>
        /// Side length of each square marker that PileAlignmentPoint.Draw centers on its alignment
        /// point.
        /// </summary>
        public const double PILE_ALIGNMENT_POINT_SIZE = 10;

        #endregion

        #region Поля


        /// <summary>
        /// The order of this list is the visual child order reported through VisualChildrenCount
        /// and GetVisualChild.
        /// </summary>
        List<PileAlignmentPoint> m_AlignmentPoints = new List<PileAlignmentPoint>();
        /// <summary>
        /// The marker currently shown as hovered, or null; it is kept so the old marker can be
        /// cleared when the cursor moves to another marker or off all of them.
        /// </summary>
        private PileAlignmentPoint m_MouseHoverPnt = null;

        /// <summary>
        /// AffectsRender makes a change repaint the control, and OnRender in turn redraws every
        /// marker, so the selected color follows the new value.
        /// </summary>
        public static readonly DependencyProperty PileAlignmentProperty = DependencyProperty.Register(
            "PileAlignment",
            typeof(KmPileInst.AlignmentType),
            typeof(PileAlignmentControl),
            new FrameworkPropertyMetadata(KmPileInst.AlignmentType.Center, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// While true, PileAlignmentPoint.Draw paints no marker in the selected color, not even the
        /// one that matches PileAlignment.
        /// </summary>
        public static readonly DependencyProperty AreAlignmentValuesDifferentProperty =
            DependencyProperty.Register(
            "AreAlignmentValuesDifferent",
            typeof(bool),
            typeof(PileAlignmentControl),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty LinesBrushProperty =
            DependencyProperty.Register(
            "LinesBrush",
            typeof(Brush),
            typeof(PileAlignmentControl),
            new FrameworkPropertyMetadata(Brushes.Gray, FrameworkPropertyMetadataOptions.AffectsRender));
        #endregion

        #region Конструктор 
        public PileAlignmentControl()
        {
            UpdateAlignmentPoints();
        }

        #endregion

        #region Свойства

        public KmPileInst.AlignmentType PileAlignment
        {
            get => (KmPileInst.AlignmentType)GetValue(PileAlignmentProperty);
            set => SetValue(PileAlignmentProperty, value);
        }

        public bool AreAlignmentValuesDifferent
        {
            get => (bool)GetValue(AreAlignmentValuesDifferentProperty);
            set => SetValue(AreAlignmentValuesDifferentProperty, value);
        }

        public Brush LinesBrush
        {
            get => (Brush)GetValue(LinesBrushProperty);
            set => SetValue(LinesBrushProperty, value);
        }

        protected override int VisualChildrenCount => m_AlignmentPoints.Count;
        #endregion

        #region Функции

        /// <summary>
        /// Returns null for any index outside the list instead of throwing.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (index >= 0 && index < m_AlignmentPoints.Count)
                return m_AlignmentPoints[index];
            else
                return null;
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Hit testing finds the topmost visual under the cursor: either a marker, or the
            // control itself over the transparent background that OnRender paints.
            var mousePosition = e.GetPosition(this);
            var hitTestResult = VisualTreeHelper.HitTest(this, mousePosition);
            if (hitTestResult == null)
                return;

            var AlignPointVisual = hitTestResult.VisualHit as PileAlignmentPoint;
            if (AlignPointVisual != null)
            {
                // Clearing the old hover first keeps at most one marker in the hover color; the
                // IsMouseHover setter redraws only when the value actually changes.
                if (m_MouseHoverPnt != null)
                {
                    m_MouseHoverPnt.IsMouseHover = false;
                }

                m_MouseHoverPnt = AlignPointVisual;
                m_MouseHoverPnt.IsMouseHover = true;
            }
            else
            {
                // The cursor is over the control but not on any marker, so the hover is dropped.
                if (m_MouseHoverPnt != null)
                {
                    m_MouseHoverPnt.IsMouseHover = false;
                    m_MouseHoverPnt = null;
                }
            }
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            var mousePosition = e.GetPosition(this);
            var hitTestResult = VisualTreeHelper.HitTest(this, mousePosition);
            if (hitTestResult == null)
                return;

            var AlignPointVisual = hitTestResult.VisualHit as PileAlignmentPoint;
            if (AlignPointVisual != null)
            {
                // Setting the dependency property triggers a render, and that render repaints all
                // the markers with the new selection.
                PileAlignment = AlignPointVisual.Alignment;
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (drawingContext == null)
                return;
            var controlRenderSize = RenderSize;

            if (Pelvira.Util.FLE(controlRenderSize.Height, 0) || Pelvira.Util.FLE(controlRenderSize.Width, 0))
                return;

            // A transparent fill over the whole area makes the empty parts of the control
            // hit-testable, so mouse events also arrive between the markers.
            drawingContext.DrawRectangle(
                new SolidColorBrush(Colors.Transparent),
                null,
                new Rect(0, 0, controlRenderSize.Width, controlRenderSize.Height));

            var linesPen = new System.Windows.Media.Pen(LinesBrush, PILE_LINE_THICKNESS);

            // For a 100 by 100 control: Left (15,50), Right (85,50), Top (50,15), Bottom (50,85),
            // so the outline runs from (15,15) to (85,85).
            var pntLeft = sGetAlignmentPoint(controlRenderSize, KmPileInst.AlignmentType.Left);
            var pntRight = sGetAlignmentPoint(controlRenderSize, KmPileInst.AlignmentType.Right);

            var pntTop = sGetAlignmentPoint(controlRenderSize, KmPileInst.AlignmentType.Top);
            var pntBottom = sGetAlignmentPoint(controlRenderSize, KmPileInst.AlignmentType.Bottom);

            PathFigure pileShape = new PathFigure();
            pileShape.StartPoint = new Point(pntLeft.X, pntTop.Y);
            pileShape.Segments.Add(new LineSegment(new Point(pntRight.X, pntTop.Y), true));
            pileShape.Segments.Add(new LineSegment(new Point(pntRight.X, pntBottom.Y), true));
            pileShape.Segments.Add(new LineSegment(new Point(pntLeft.X, pntBottom.Y), true));

            pileShape.IsClosed = true;

            PathGeometry pileShapeGeometry = new PathGeometry();
            pileShapeGeometry.Figures.Add(pileShape);

            drawingContext.DrawGeometry(null, linesPen, pileShapeGeometry);

            var linesPen2 = new System.Windows.Media.Pen(LinesBrush, 2);

            // The cross lines extend PILE_LINE_OFFSET past the outline; in the 100 by 100 case the
            // horizontal line runs from (0,50) to (100,50).
            drawingContext.DrawLine(linesPen2, new Point(pntLeft.X - PILE_LINE_OFFSET, pntLeft.Y), new Point(pntRight.X + PILE_LINE_OFFSET, pntRight.Y));
            drawingContext.DrawLine(linesPen2, new Point(pntTop.X, pntTop.Y - PILE_LINE_OFFSET), new Point(pntBottom.X, pntBottom.Y + PILE_LINE_OFFSET));

            // The markers are separate visuals whose drawn content does not follow this control's
            // size by itself, so each render redraws them at positions taken from the current
            // RenderSize.
            foreach (var alignPntVisual in m_AlignmentPoints)
            {
                if (alignPntVisual != null)
                    alignPntVisual.Draw();
            }
        }

        /// <summary>
        /// Rebuilds the five markers, detaching the old ones from both the visual tree and the
        /// logical tree before the list is cleared.
        /// </summary>
        public void UpdateAlignmentPoints()
        {
            foreach (var alignPntVisual in m_AlignmentPoints)
            {
                if (alignPntVisual != null)
                {
                    RemoveVisualChild(alignPntVisual);
                    RemoveLogicalChild(alignPntVisual);
                }
            }

            m_AlignmentPoints.Clear();

            m_AlignmentPoints.Add(new PileAlignmentPoint(this, KmPileInst.AlignmentType.Bottom));
            m_AlignmentPoints.Add(new PileAlignmentPoint(this, KmPileInst.AlignmentType.Center));
            m_AlignmentPoints.Add(new PileAlignmentPoint(this, KmPileInst.AlignmentType.Left));
            m_AlignmentPoints.Add(new PileAlignmentPoint(this, KmPileInst.AlignmentType.Right));
            m_AlignmentPoints.Add(new PileAlignmentPoint(this, KmPileInst.AlignmentType.Top));

            foreach (var alignPnt in m_AlignmentPoints)
            {
                if (alignPnt != null)
                {
                    // Registering the markers as both logical and visual children lets WPF render
                    // them and include them in hit testing.
                    AddLogicalChild(alignPnt);
                    AddVisualChild(alignPnt);
                }
            }

        }

        public static Point sGetAlignmentPoint(Size controlRenderSize, KmPileInst.AlignmentType pileAlignmentPoint)
        {
            var result = new Point(0, 0);

            // A size that passes the FLE check against zero on either axis yields the point (0,0).
            if (Pelvira.Util.FLE(controlRenderSize.Height, 0) || Pelvira.Util.FLE(controlRenderSize.Width, 0))
                return result;

            // Takes Height in place of Width when the FLT check passes; the same value feeds both
            // axes, so the edge points always outline a square.
            double halfPileSide = controlRenderSize.Width;
            if (Pelvira.Util.FLT(controlRenderSize.Height, halfPileSide))
                halfPileSide = controlRenderSize.Height;

            // Any alignment not listed here leaves the result at (0,0).
            switch (pileAlignmentPoint)
            {
                case KmPileInst.AlignmentType.Center:
                    result.X = controlRenderSize.Width / 2;
                    result.Y = controlRenderSize.Height / 2;
                    break;
                case KmPileInst.AlignmentType.Bottom:
                    result.X = controlRenderSize.Width / 2;
                    // Bottom sits half the side below the center, moved back in by
                    // PILE_LINE_OFFSET; Top, Left and Right mirror this, for example Bottom Y = 50
                    // + 50 - 15 = 85 at size 100.
                    result.Y = controlRenderSize.Height / 2 + halfPileSide / 2 - PILE_LINE_OFFSET;
                    break;
                case KmPileInst.AlignmentType.Top:
                    result.X = controlRenderSize.Width / 2;
                    result.Y = controlRenderSize.Height / 2 - halfPileSide / 2 + PILE_LINE_OFFSET;
                    break;
                case KmPileInst.AlignmentType.Left:
                    result.X = controlRenderSize.Width / 2 - halfPileSide / 2 + PILE_LINE_OFFSET;
                    result.Y = controlRenderSize.Height / 2;
                    break;
                case KmPileInst.AlignmentType.Right:
                    result.X = controlRenderSize.Width / 2 + halfPileSide / 2 - PILE_LINE_OFFSET;
                    result.Y = controlRenderSize.Height / 2;
                    break;
            }

            return result;
        }
        #endregion
    }
}
