namespace Pelvira.Geometry
{
    // A plane by the coefficients of its equation A*x + B*y + C*z + D = 0, as the architecture's
    // import of slabs reads and rebuilds them.
    public partial class Plane3d
    {
        /// <summary>The plane A*x + B*y + C*z + D = 0; its origin is the point of it nearest to (0, 0, 0).</summary>
        public Plane3d(double a, double b, double c, double d)
            : this(OriginOf(a, b, c, d), new Vector3d(a, b, c))
        {
        }

        private static Point3d OriginOf(double a, double b, double c, double d)
        {
            double squared = a * a + b * b + c * c;
            return new Point3d(-d * a / squared, -d * b / squared, -d * c / squared);
        }
    }

    public partial class PlaneEnt3d
    {
        /// <summary>The coefficients of the plane's equation A*x + B*y + C*z + D = 0, (A, B, C) its unit normal.</summary>
        public void GetCoefficients(out double a, out double b, out double c, out double d)
        {
            Vector3d normal = Normal.GetNormal();
            Point3d origin = Origin;
            a = normal.X;
            b = normal.Y;
            c = normal.Z;
            d = -(a * origin.X + b * origin.Y + c * origin.Z);
        }
    }
}
