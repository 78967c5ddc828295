using System;
using System.Drawing;
using System.Windows.Forms;

namespace Renlelia.GUI
{
    /// <summary>
    /// What a font is made of (family, size in points, style, charset), without the GDI font
    /// itself; FontCacher gives the font. Formatting changes a Clone, not a shared descriptor.
    /// </summary>
    public sealed class FontDescriptor : ICloneable
    {
        /// <summary>
        /// Size in points of a descriptor that sets none.
        /// </summary>
        public static readonly float DefaultFontSize = Control.DefaultFont.SizeInPoints;

        public FontDescriptor()
            : this(Control.DefaultFont.FontFamily.Name)
        {
        }

        public FontDescriptor(string familyName)
        {
            FamilyName = familyName;
            Size = DefaultFontSize;
            Style = FontStyle.Regular;
            CharSet = 1;
        }

        public FontDescriptor(Font font)
        {
            FamilyName = font.FontFamily.Name;
            Size = font.SizeInPoints;
            Style = font.Style;
            CharSet = font.GdiCharSet;
        }

        public string FamilyName { get; set; }

        /// <summary>
        /// Size in points.
        /// </summary>
        public float Size { get; set; }

        public FontStyle Style { get; set; }

        /// <summary>
        /// GDI character set, as \fcharset gives it.
        /// </summary>
        public int CharSet { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
