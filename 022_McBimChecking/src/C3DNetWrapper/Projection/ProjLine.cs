using NetC3D;
using Math = System.Math;
using Pelvira;

namespace McBimChecking.C3DNetWrapper.Projection
{
    /// <summary>
    /// Проекция, выродившаяся в отрезок
    /// </summary>
    public class ProjLine : Proj
    {
        public ProjLine(int id, MbCartPoint a, MbCartPoint b) : base(id)
        {
            A = a;
            B = b;
        }

        public MbCartPoint A { get; }

        public MbCartPoint B { get; }

        /// <summary>
        /// On the line of the segment (its distance from it within tolerance) and between its ends.
        /// </summary>
        public override bool ContainsPoint(double x, double y)
        {
            double length = Math.Sqrt((B.x - A.x) * (B.x - A.x) + (B.y - A.y) * (B.y - A.y));
            if (Util.FEQ(length, 0))
            {
                return Util.FEQ(A.x, x) && Util.FEQ(A.y, y);
            }
            double along = ((x - A.x) * (B.x - A.x) + (y - A.y) * (B.y - A.y)) / length;
            return Util.FEQ(Side(A.x, A.y, B.x, B.y, x, y) / length, 0) && Util.FGE(along, 0) && Util.FLE(along, length);
        }
    }
}
