/*
 * Fully opaque primary and secondary colors plus white, each built fresh as a value on every get.
 */
using System.Windows.Media;

namespace Pelvira.Wpf.Media
{
    public static class StandardColors
    {
        public static Color Red
        {
            get
            {
                // Pure red: full red channel, no green or blue.
                return System.Windows.Media.Color.FromArgb(0xFF, 0xFF, 0x0, 0x0);
            }
        }

        public static Color Yellow
        {
            get
            {
                return System.Windows.Media.Color.FromArgb(0xFF, 0xFF, 0xFF, 0x0);
            }
        }

        public static Color Green
        {
            get
            {
                return System.Windows.Media.Color.FromArgb(0xFF, 0x0, 0xFF, 0x0);
            }
        }

        public static Color Cyan
        {
            get
            {
                return System.Windows.Media.Color.FromArgb(0xFF, 0x0, 0xFF, 0xFF);
            }
        }

        public static Color Blue
        {
            get
            {
                return System.Windows.Media.Color.FromArgb(0xFF, 0x0, 0x0, 0xFF);
            }
        }

        public static Color Magenta
        {
            get
            {
                // Same RGB value as the Magenta that McImageService turns transparent when loading
                // module bitmaps.
                return System.Windows.Media.Color.FromArgb(0xFF, 0xFF, 0x0, 0xFF);
            }
        }

        public static Color White
        {
            get
            {
                // All three channels at full strength with full alpha.
                return System.Windows.Media.Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF);
            }
        }
    }
}
