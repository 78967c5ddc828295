/*
 * Holds seven independently settable values with no validation or behaviour, so any consistency
 * between them is the caller's responsibility.
 */
namespace Pelvira.Wpf.Controls.McGanttChart
{
    public class ScrollInfo
    {
        public uint cbSize { get; set; }
        public uint fMask { get; set; }
        public int nMax { get; set; }
        public int nMin { get; set; }
        /// <summary>
        /// Unsigned like cbSize and fMask, unlike the signed nMin, nMax, nPos and nTrackPos, so it
        /// can never hold a negative value.
        /// </summary>
        public uint nPage { get; set; }
        public int nPos { get; set; }
        public int nTrackPos { get; set; }
    }
}
