/*
 * Draws one clickable alignment marker for a PlateAlignmentControl as a filled square. Draw places
 * the square at the point that PlateAlignmentControl.sGetAlignmentPoint computes from the owner's
 * render size, view type, 3D flag and whether the plate contour is curved, and picks its colour
 * from the hover state and the owner's current alignment. Setting IsMouseHover triggers a redraw.
 */
using System;

using System.Windows;
using System.Windows.Media;

using Pelvira.Geometry;

using Pelvira.DatabaseServices.StandardObjects;

using Pelvira;
using static McKM.KmObject;


namespace McKM.UI.Controls
{
    public class PlateAlignmentPoint : DrawingVisual
    {
        #region Members

        private PlateAlignmentControl m_Owner;

        private KmAlignmentType m_Alignment;

        private bool m_IsMouseHover;

        private readonly Color FILL_COLOR_DEFAULT = Colors.Blue;

        private readonly Color FILL_COLOR_MOUSEHOVER = Colors.Lime;

        private readonly Color FILL_COLOR_SELECTED = Colors.Red;

        #endregion

        #region Constructors

        public PlateAlignmentPoint(PlateAlignmentControl owner, KmAlignmentType alignment)
        {
            m_Owner = owner;
            m_Alignment = alignment;
        }

        #endregion

        #region Properties

        public KmAlignmentType Alignment
        {
            get { return m_Alignment; }
        }

        public bool IsMouseHover
        {
            get
            {
                return m_IsMouseHover;
            }
            set
            {
                // Redraws only when the hover state actually changes, so repeated sets with the
                // same value do no rendering work.
                if (value != m_IsMouseHover)
                {
                    m_IsMouseHover = value;

                    Draw();
                }
            }
        }

        #endregion

        public void Draw()
        {
            using (DrawingContext dc = this.RenderOpen())
            {
                // RenderOpen has already been called, so returning here or below still closes the
                // context with nothing drawn and leaves the visual empty.
                if (m_Owner == null)
                    return;

                Size rcs = m_Owner.RenderSize;

                if (Pelvira.Util.FLE(rcs.Width, 0) ||
                    Pelvira.Util.FLE(rcs.Height, 0))
                    return;

                bool plateHasContour = m_Owner.PlateContourType.Equals(KmPlate.ContourType.Curved);

                Point c = PlateAlignmentControl.sGetAlignmentPoint(rcs, m_Owner.PlateViewType, m_Alignment, m_Owner.Is3D, plateHasContour);

                // The square is 10 units wide: for c = (50, 20) the corners are p0 = (45, 15) and
                // p1 = (55, 25).
                double half_side = 5.0;
                Vector edge_rtoc = new Vector(half_side, half_side);

                Point p0 = c - edge_rtoc;
                Point p1 = c + edge_rtoc;

                Color fill_color = FILL_COLOR_DEFAULT;
                
                // Hover takes precedence; red is shown only when this point matches the owner's
                // alignment and the alignment values are not different.
                if (IsMouseHover)
                {
                    fill_color = FILL_COLOR_MOUSEHOVER;
                }
                else if (m_Owner.PlateAlignment == m_Alignment && !m_Owner.AreAlignmentValuesDifferent)
                {
                    fill_color = FILL_COLOR_SELECTED;
                }

                SolidColorBrush brush = new SolidColorBrush(fill_color);

                dc.DrawRectangle(brush, null, new Rect(p0, p1));
            }
        }
    }
}
