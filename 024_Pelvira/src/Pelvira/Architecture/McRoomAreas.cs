using System.Collections.Generic;
using System.Linq;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    // The room's finishing measures (012's room forms): the area and perimeter of its contours
    // moved inwards by the thickness of a finishing layer.
    public partial class McRoom
    {
        /// <summary>
        /// The area of the room with its contours moved inwards by an offset: the outer contours
        /// shrink and the holes grow. Where no offset of a contour can be made (no geometry
        /// extension makes trimmed offsets), the contour is taken as it is.
        /// </summary>
        public double CalculateAreaWithOffset(double offset)
        {
            double area = 0.0;
            foreach (LocationLoops loop in Loops)
            {
                if (loop == null || loop.External == null)
                    continue;
                area += Offset(loop.External, offset, true).Sum(p => System.Math.Abs(p.GetArea()));
                if (loop.Internal != null)
                    foreach (Polyline3d hole in loop.Internal)
                        area -= Offset(hole, offset, false).Sum(p => System.Math.Abs(p.GetArea()));
            }
            return area;
        }

        /// <summary>The length of the room's contours moved inwards by an offset (see CalculateAreaWithOffset).</summary>
        public double CalculatePerimeterWithOffset(double offset)
        {
            double length = 0.0;
            foreach (LocationLoops loop in Loops)
            {
                if (loop == null || loop.External == null)
                    continue;
                length += Offset(loop.External, offset, true).Sum(p => p.GetLength());
                if (loop.Internal != null)
                    foreach (Polyline3d hole in loop.Internal)
                        length += Offset(hole, offset, false).Sum(p => p.GetLength());
            }
            return length;
        }

        /// <summary>
        /// Finds the room's contour again from the walls around it: the console host has no walls
        /// to trace, so the contour stays as it is (false).
        /// </summary>
        public bool RebuildContour()
        {
            return false;
        }

        /// <summary>
        /// A contour moved by an offset, into the room (shrink) or out of it: of the two sides'
        /// offsets, the one whose area is smaller (or larger) than the contour's; the contour
        /// itself when neither is made.
        /// </summary>
        private static List<Polyline3d> Offset(Polyline3d contour, double offset, bool shrink)
        {
            if (offset == 0.0)
                return new List<Polyline3d> { contour };
            List<Polyline3d> best = new List<Polyline3d> { contour };
            double bestArea = System.Math.Abs(contour.GetArea());
            foreach (double distance in new[] { offset, -offset })
            {
                List<Polyline3d> moved = contour.GetTrimmedOffset(distance);
                if (moved.Count == 0)
                    continue;
                double area = moved.Sum(p => System.Math.Abs(p.GetArea()));
                if (shrink ? area < bestArea : area > bestArea)
                {
                    best = moved;
                    bestArea = area;
                }
            }
            return best;
        }
    }
}
