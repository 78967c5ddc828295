/*
 * Marker colors that stand for the inheritance settings ByLineType, ByLayer, ByBlock and ByObject,
 * and for Background and None. All six are black, and the alpha value alone tells them apart,
 * counting down from 255 to 250.
 */
using System.Windows.Media;

namespace Pelvira.Wpf.Media
{
    public static class SpecialColors
    {
        public static Color ByLineType
        {
            get
            {
                // Alpha 255 makes this equal to plain opaque black.
                return System.Windows.Media.Color.FromArgb(255, 0x0, 0x0, 0x0);
            }
        }

        public static Color ByLayer
        {
            get
            {
                // A marker, not a color to draw, since it differs from black only in alpha.
                return System.Windows.Media.Color.FromArgb(254, 0x0, 0x0, 0x0);
            }
        }

        public static Color ByBlock
        {
            get
            {
                return System.Windows.Media.Color.FromArgb(253, 0x0, 0x0, 0x0);
            }
        }

        public static Color ByObject
        {
            get
            {
                return System.Windows.Media.Color.FromArgb(252, 0x0, 0x0, 0x0);
            }
        }

        public static Color Background
        {
            get
            {
                return System.Windows.Media.Color.FromArgb(251, 0x0, 0x0, 0x0);
            }
        }

        public static Color None
        {
            get
            {
                return System.Windows.Media.Color.FromArgb(250, 0x0, 0x0, 0x0);
            }
        }
    }
}
