/*
 * Identifies one wall segment of a room by three numbers: the loop, the contour within that loop
 * (0 for the outer contour and 1 upward for inner ones, as WallGroupsManager numbers them) and the
 * segment within that contour. It round-trips through the text form loop:contour:segment, which is
 * how indexes are stored in XML and in property values. Because the struct has only int fields,
 * default equality compares all three numbers, so lists and dictionaries find matching indexes.
 */
using System;

using Pelvira.Architecture;
using Pelvira.Geometry;

using Pelvira.Symbols;

namespace Pelvira.Architecture.Controls {
    /// <summary>
    /// Структура - индекс, по которому можно получить стену(ы) объекта
    /// </summary>
    internal struct LoopIndex {
        private int m_loopIndex;
        private int m_contourIndex;
        private int m_segmentIndex;
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="loopIndex"></param>
        /// <param name="contourIndex"></param>
        /// <param name="segmentIndex"></param>
        public LoopIndex(int loopIndex, int contourIndex, int segmentIndex) {
            this.m_loopIndex = loopIndex;
            this.m_contourIndex = contourIndex;
            this.m_segmentIndex = segmentIndex;
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="store">Запись</param>
        public LoopIndex(string store) {
            // All three start at -1, so a string with fewer than three non-empty parts yields
            // -1:-1:-1 instead of failing.
            this.m_loopIndex = -1;
            this.m_contourIndex = -1;
            this.m_segmentIndex = -1;
            // Empty parts are dropped, so 1::2:3 parses as 1:2:3. Parts after the third are
            // ignored, and a non-numeric part makes Convert.ToInt32 throw.
            string[] parts = store.Split(new [] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length >= 3) {
                this.m_loopIndex = Convert.ToInt32(parts[0]);
                this.m_contourIndex = Convert.ToInt32(parts[1]);
                this.m_segmentIndex = Convert.ToInt32(parts[2]);
            }
        }

        /// <summary>
        /// Номер контура
        /// </summary>
        public int LoopIdx {
            get { return m_loopIndex; }
            set { m_loopIndex = value; }
        }
        /// <summary>
        /// Номер петли
        /// </summary>
        public int ContourIndex {
            get { return m_contourIndex; }
            set { m_contourIndex = value; }
        }
        /// <summary>
        /// Номер сегмента
        /// </summary>
        public int SegmentIndex {
            get { return m_segmentIndex; }
            set {
                m_segmentIndex = value;
            }
        }
        
        /// <summary>
        /// Переопределение ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            // Produces the same colon form the string constructor parses, for example 2:0:5.
            return string.Format("{0}:{1}:{2}", m_loopIndex, m_contourIndex, m_segmentIndex);
        }
    }
}
