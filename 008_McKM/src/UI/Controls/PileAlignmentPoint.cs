/*
 * Paints one square marker for one alignment of its owning PileAlignmentControl, centered at the
 * point that sGetAlignmentPoint gives for the owner's current RenderSize. The owner creates the
 * markers, redraws all of them from its OnRender, and sets IsMouseHover from its mouse handlers. A
 * hover change redraws only this marker.
 */
using System.Windows;
using System.Windows.Media;

namespace McKM.UI.Controls
{
    public class PileAlignmentPoint : DrawingVisual
    {
        #region Поля

        readonly Color FILL_COLOR_DEFAULT = Colors.Blue;
        readonly Color FILL_COLOR_MOUSEHOVER = Colors.Lime;
        readonly Color FILL_COLOR_SELECTED = Colors.Red;

        private PileAlignmentControl m_Owner;
        private KmPileInst.AlignmentType m_Alignment;
        private bool m_IsMouseHover;

        #endregion

        #region Конструктор 
        public PileAlignmentPoint(PileAlignmentControl owner, KmPileInst.AlignmentType alignment)
        {
            m_Owner = owner;
            m_Alignment = alignment;
        }
        #endregion

        #region Свойства

        public KmPileInst.AlignmentType Alignment => m_Alignment;

        public bool IsMouseHover
        {
            get => m_IsMouseHover;
            set
            {
                if (value != m_IsMouseHover)
                {
                    m_IsMouseHover = value;
                    // The marker redraws at once, so the hover color shows without waiting for the
                    // owner to render.
                    Draw();
                }
            }

        }
        #endregion

        #region Методы
        public void Draw()
        {
            // RenderOpen discards the previous content, so the early returns below leave the
            // marker empty rather than showing an old drawing.
            using (DrawingContext ctx = RenderOpen())
            {
                if (m_Owner == null)
                    return;

                var controlRenderSize = m_Owner.RenderSize;

                if (Pelvira.Util.FLE(controlRenderSize.Width, 0) || Pelvira.Util.FLE(controlRenderSize.Height, 0))
                    return;

                var pileAlignPnt = PileAlignmentControl.sGetAlignmentPoint(controlRenderSize, m_Alignment);
                double halfPointSize = PileAlignmentControl.PILE_ALIGNMENT_POINT_SIZE / 2;

                var halfSizeVector = new Vector(halfPointSize, halfPointSize);

                // With a marker size of 10 and a point at (50,50), the marker spans (45,45) to
                // (55,55).
                var pntLeftTop = pileAlignPnt - halfSizeVector;
                var pntRiteBottom = pileAlignPnt + halfSizeVector;

                Color fillColor = FILL_COLOR_DEFAULT;

                // Hover takes priority over selection; the selected color shows only for the
                // owner's current PileAlignment, and only while AreAlignmentValuesDifferent is
                // false.
                if (IsMouseHover)
                {
                    fillColor = FILL_COLOR_MOUSEHOVER;
                }
                else if (m_Owner.PileAlignment == m_Alignment && m_Owner.AreAlignmentValuesDifferent == false)
                {
                    fillColor = FILL_COLOR_SELECTED;
                }

                var brush = new SolidColorBrush(fillColor);

                ctx.DrawRectangle(brush, null, new Rect(pntLeftTop, pntRiteBottom));
            }
        }
        #endregion
    }
}
