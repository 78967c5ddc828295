using System;
using System.Drawing;

namespace MyControls.TableTreeView
{
    public static class ColorOperations
    {
        /// <summary>
        /// Function to make color darker
        /// </summary>
        /// <param name="color"> color to be darkened </param>
        /// <returns>color with a brightnessFactor of 0.95 applied</returns>
        public static Color DarkenColor(Color color)
        {
            return DarkenColor(color, 0.95);
        }
        /// <summary>
        /// Function to make color darker
        /// </summary>
        /// <param name="color"> color to be darkened </param>
        /// <param name="brightnessFactor"> 0 for black, 1 for the same color, inbetween updates the color brightness. </param>
        /// <returns>color with applied brigthnessFactor</returns>
        public static Color DarkenColor(Color color, double brightnessFactor)
        {
            // Outside [0,1] a channel could leave the 0 to 255 range that Color.FromArgb accepts.
            if (brightnessFactor < 0 || brightnessFactor > 1)
            {
                throw new ArgumentOutOfRangeException("brightnessFactor", "Parameter should be in range [0,1].");
            }
            // Alpha is kept; channels are truncated, e.g. R 200 with factor 0.95 gives 190 and R
            // 15 gives 14.
            return Color.FromArgb(color.A, (int)(color.R * brightnessFactor), (int)(color.G * brightnessFactor), (int)(color.B * brightnessFactor));
        }
    }
}
