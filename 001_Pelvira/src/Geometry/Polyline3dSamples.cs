using System.Collections.Generic;

namespace Pelvira.Geometry
{
    public unsafe partial class Polyline3d
    {
        /// <summary>Points at equal lengths along the polyline, from its start to its end (count of them, at least two).</summary>
        public void GetSamplePoints(int count, ref List<Point3d> points)
        {
            points.Clear();
            Interval range = GetInterval();
            double length = GetLength();
            count = System.Math.Max(count, 2);
            for (int i = 0; i < count; i++)
                points.Add(EvalPoint(ParamAtLength(range, length * i / (count - 1))));
        }

        /// <summary>The parameter at a length from the start, found by halving the interval.</summary>
        private double ParamAtLength(Interval range, double length)
        {
            double low = range.Lower, high = range.Upper;
            for (int i = 0; i < 60; i++)
            {
                double middle = (low + high) / 2;
                if (Length(range.Lower, middle) < length)
                    low = middle;
                else
                    high = middle;
            }
            return (low + high) / 2;
        }

        public partial class SegmentDataOfPolyline
        {
            /// <summary>The length of the segment at an index; 0 where there is none.</summary>
            public double GetSegmentLenght(int index)
            {
                Curve3d segment = index >= 0 ? this[index] : null;
                return segment == null ? 0.0 : segment.GetLength();
            }
        }
    }
}
