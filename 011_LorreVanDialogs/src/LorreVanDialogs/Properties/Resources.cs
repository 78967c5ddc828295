namespace LorreVanDialogs.Properties
{
    using System.Drawing;

    /// <summary>
    /// The images of the dialogs: the plus and minus glyphs that the tree draws beside a node when
    /// visual styles are off.
    /// </summary>
    internal static class Resources
    {
        private static Icon m_plus;
        private static Icon m_minus;

        internal static Icon plus
        {
            get { return m_plus ?? (m_plus = Glyph(true)); }
        }

        internal static Icon minus
        {
            get { return m_minus ?? (m_minus = Glyph(false)); }
        }

        /// <summary>
        /// A 9x9 box with a horizontal bar, and a vertical one for the plus.
        /// </summary>
        private static Icon Glyph(bool plus)
        {
            using (var bitmap = new Bitmap(16, 16))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.Transparent);
                    g.FillRectangle(Brushes.White, 3, 3, 9, 9);
                    g.DrawRectangle(Pens.Gray, 3, 3, 9, 9);
                    g.DrawLine(Pens.Black, 5, 7, 10, 7);
                    if (plus)
                        g.DrawLine(Pens.Black, 7, 5, 7, 10);
                }
                return Icon.FromHandle(bitmap.GetHicon());
            }
        }
    }
}
