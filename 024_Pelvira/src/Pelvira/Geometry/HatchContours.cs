using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Pelvira.Geometry
{
    public partial class Hatch
    {
        /// <summary>A hatch of contours with its whole pattern (012's 2D break splits a hatch into one a contour so).</summary>
        public unsafe Hatch(List<Polyline3d> contours, string patternName, double angle, double spacing, [MarshalAs(UnmanagedType.U1)] bool patternDouble, HatchStyle style, PatternType patternType, double patternScale)
            : this()
        {
            Contours = contours;
            PattType = patternType;
            // the name is kept in the native block as read() keeps it (63 characters at most)
            string name = patternName ?? string.Empty;
            char* buffer = ((mcsHatch*)pUmObj)->geom.cPattName.GetBuffer();
            int n = System.Math.Min(name.Length, 63);
            for (int i = 0; i < n; i++)
                buffer[i] = name[i];
            buffer[n] = '\0';
            Angle = angle;
            Spacing = spacing;
            PatternDouble = patternDouble;
            Style = style;
            PatternScale = patternScale;
        }
    }
}
