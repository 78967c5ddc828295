namespace Pelvira.Geometry
{
    public partial class Curve3d
    {
        /// <summary>
        /// The points where this curve and the other come closest: each point is the nearest point
        /// of its curve to the other one (found by projecting from one curve to the other in turn,
        /// from the middle of this curve, until the points stop moving).
        /// </summary>
        public void GetClosestPointTo(Curve3d other, out Point3dOnCurve pntOnThisCrv, out Point3dOnCurve pntOnOtherCrv)
        {
            double t = (Crv.Lower + Crv.Upper) / 2, s = 0;
            Point3d previous = Crv.Eval(t);
            for (int i = 0; i < 200; i++)
            {
                s = other.Crv.ParamOf(Crv.Eval(t));
                t = Crv.ParamOf(other.Crv.Eval(s));
                Point3d current = Crv.Eval(t);
                bool settled = current.DistanceTo(previous) <= 1e-12 * (1 + current.DistanceTo(Point3d.Origin));
                previous = current;
                if (settled)
                    break;
            }
            pntOnThisCrv = new Point3dOnCurve(this, t);
            pntOnOtherCrv = new Point3dOnCurve(other, other.Crv.ParamOf(Crv.Eval(t)));
        }
    }
}
