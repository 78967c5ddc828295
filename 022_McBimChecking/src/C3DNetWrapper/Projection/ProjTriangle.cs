using NetC3D;
using Pelvira;

namespace McBimChecking.C3DNetWrapper.Projection
{
    /// <summary>
    /// Проекция треугольника
    /// </summary>
    public class ProjTriangle : Proj
    {
        public ProjTriangle(int id, MbCartPoint a, MbCartPoint b, MbCartPoint c) : base(id)
        {
            A = a;
            B = b;
            C = c;
        }

        public MbCartPoint A { get; }

        public MbCartPoint B { get; }

        public MbCartPoint C { get; }

        /// <summary>
        /// Inside when the point is on the same side of all three edges (either winding).
        /// </summary>
        public override bool ContainsPoint(double x, double y)
        {
            double ab = Side(A.x, A.y, B.x, B.y, x, y);
            double bc = Side(B.x, B.y, C.x, C.y, x, y);
            double ca = Side(C.x, C.y, A.x, A.y, x, y);
            return (Util.FGE(ab, 0) && Util.FGE(bc, 0) && Util.FGE(ca, 0)) || (Util.FLE(ab, 0) && Util.FLE(bc, 0) && Util.FLE(ca, 0));
        }
    }
}
