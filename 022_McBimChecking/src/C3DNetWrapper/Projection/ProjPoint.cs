/*
 * A projection element collapsed to one point: a plane point lies on it only where both
 * coordinates match its own within Util.FEQ's tolerance.
 */
using NetC3D;
using Pelvira;

namespace McBimChecking.C3DNetWrapper.Projection
{
    /// <summary>
    /// Проекция, выродившаяся в точку
    /// </summary>
    public class ProjPoint : Proj
    {
        public ProjPoint(int id, MbCartPoint a) : base(id)
        {
            A = a;
        }

        public MbCartPoint A { get; }

        public override bool ContainsPoint(double x, double y)
        {
            return Util.FEQ(A.x, x) && Util.FEQ(A.y, y);
        }
    }
}
