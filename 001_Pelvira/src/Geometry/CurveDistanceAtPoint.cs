namespace Pelvira.Geometry
{
    public partial class Curve3d
    {
        /// <summary>The distance along the curve from its start to a point of it; false when the point is not on it.</summary>
        public bool GetDistAtPoint(Point3d point, ref double distance)
        {
            double param;
            if (!GetParamAtPoint(point, out param))
                return false;
            distance = Crv.LengthBetween(Crv.Lower, param);
            return true;
        }
    }
}
