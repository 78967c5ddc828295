using System.Collections.Generic;
using System.Drawing;

namespace Renlelia.GUI
{
    /// <summary>
    /// One GDI font for each distinct FontDescriptor, kept for the life of the program, so text
    /// elements can share fonts instead of creating one each.
    /// </summary>
    public static class FontCacher
    {
        static readonly Dictionary<string, Font> fonts = new Dictionary<string, Font>();

        public static Font GetFont(FontDescriptor descriptor)
        {
            string key = descriptor.FamilyName + "|" + descriptor.Size + "|" + descriptor.Style + "|" + descriptor.CharSet;
            lock (fonts)
            {
                Font font;
                if (!fonts.TryGetValue(key, out font))
                {
                    // A size of 0 or less, as from \fs0, is taken as the default size.
                    float size = descriptor.Size > 0 ? descriptor.Size : FontDescriptor.DefaultFontSize;
                    font = new Font(descriptor.FamilyName, size, descriptor.Style, GraphicsUnit.Point, (byte)descriptor.CharSet);
                    fonts.Add(key, font);
                }
                return font;
            }
        }
    }
}
