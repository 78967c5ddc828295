/*
 * Holds a placement as an origin point kept apart from an orientation stored in a Matrix3d that is
 * built at a zero origin. The constructors derive any axes that are not given, so a caller may
 * pass only an origin, an x axis, x and z, or all three axes. Axes and IsEqualTo read the matrix
 * columns back and normalize them, so the scaling that Scale adds changes Lcs but not the reported
 * axes. TransformBy and Scale return new instances and leave the receiver unchanged.
 */
using Pelvira.Geometry;

namespace LorreVan.Internal
{
    /// <summary>
    /// Coordinate system: origin in the parent coordinate system and axes directions
    /// </summary>
    public class Location
    {
        /// <summary>
        /// Orientation only: the constructors build it with a zero origin, with columns 0 to 2
        /// holding the x, y and z axes, while the position lives in Origin.
        /// </summary>
        private Matrix3d _lcs;
        /// <summary>
        /// Created on the first read of Axes and then kept; it reads this location's matrix on
        /// every access.
        /// </summary>
        private AxesCollection _axes;

        public Location() : this(new Point3d(0.0, 0.0, 0.0))
        {
        }

        public Location(Point3d origin) : this(origin, new Vector3d(1.0, 0.0, 0.0))
        {
        }

        /// <summary>
        /// When world Z is perpendicular to xAxis it becomes the z axis; otherwise z is xAxis
        /// crossed with a vector perpendicular to it, so z is still perpendicular to xAxis.
        /// Example: xAxis (1,0,0) gives z (0,0,1) and then y (0,1,0).
        /// </summary>
        public Location(Point3d origin, Vector3d xAxis)
            : this(origin, xAxis,
                new Vector3d(0.0, 0.0, 1.0).IsPerpendicularTo(xAxis)
                    ? new Vector3d(0.0, 0.0, 1.0)
                    : xAxis.CrossProduct(xAxis.GetPerpendicularVector()))
        {
        }

        /// <summary>
        /// y is derived as z × x, so x (1,0,0) and z (0,0,1) give y (0,1,0), a right-handed frame.
        /// </summary>
        public Location(Point3d origin, Vector3d xAxis, Vector3d zAxis)
            : this(origin, xAxis, zAxis.CrossProduct(xAxis), zAxis)
        {
        }

        public Location(Point3d origin, Vector3d xAxis, Vector3d yAxis, Vector3d zAxis)
        {
            _lcs = Matrix3d.SetCoordinateSystem(new Point3d(0.0, 0.0, 0.0), xAxis, yAxis, zAxis);
            Origin = origin;
        }

        /// <summary>
        /// Only the normalized first and third columns of dirMatrix are used and y is rebuilt from
        /// them, so any scale or translation in dirMatrix is dropped.
        /// </summary>
        public Location(Point3d origin, Matrix3d dirMatrix)
            : this(origin, GetNormalAxes(dirMatrix)[0], GetNormalAxes(dirMatrix)[2])
        {
        }

        internal Vector3d Translation
        {
            get
            {
                return Origin.GetAsVector();
            }
        }

        public Point3d Origin { get; set; }

        public Matrix3d Lcs
        {
            get
            {
                return _lcs;
            }
            internal set
            {
                _lcs = value;
            }
        }

        public AxesCollection Axes
        {
            get
            {
                return _axes ?? (_axes = new AxesCollection(this));
            }
        }

        internal static Location Identity
        {
            get
            {
                return new Location(new Point3d(0.0, 0.0, 0.0), Matrix3d.Identity);
            }
        }

        public bool IsIdentity(Tolerance tol)
        {
            return Origin.IsEqualTo(Point3d.Origin, tol) && Axes.IsDefault(tol);
        }

        /// <summary>
        /// Sets the matrix directly from the three given axes without deriving or checking any of
        /// them; the parameterless constructor's default frame is overwritten.
        /// </summary>
        internal static Location SetCoordinateSystem(Point3d locationInParentCS, Vector3d xAxis, Vector3d yAxis, Vector3d zAxis)
        {
            return new Location
            {
                _lcs = Matrix3d.SetCoordinateSystem(default(Point3d), xAxis, yAxis, zAxis),
                Origin = locationInParentCS
            };
        }

        internal Location TransformBy(Location m)
        {
            // The result origin is this origin plus m's origin mapped through this location's
            // matrix, so m is read as a placement nested inside this one; with an identity matrix,
            // origin (10,0,0) and m origin (1,2,0) give (11,2,0).
            Location result = new Location();
            Vector3d translation = Translation;
            result.Origin = Extensions.ToPoint3d(translation.Add(m.Translation.TransformBy(_lcs)));
            // The orientations compose in the same order: this matrix is post-multiplied by m's
            // matrix.
            result._lcs = _lcs.PostMultiplyBy(m._lcs);
            return result;
        }

        internal Location Scale(double factor)
        {
            Location result = new Location();
            // default(Matrix3d) is all zeros, so every entry off the diagonal stays zero and the
            // bottom-right 1 has to be set by hand.
            Matrix3d scaling = default(Matrix3d);
            scaling[0, 0] = factor;
            scaling[1, 1] = factor;
            scaling[2, 2] = factor;
            scaling[3, 3] = 1.0;
            result._lcs = _lcs.PostMultiplyBy(scaling);
            // The origin is scaled as well: a factor of 2 moves (1,2,3) to (2,4,6).
            result.Origin = Extensions.ToPoint3d(Translation.TransformBy(scaling));
            return result;
        }

        public bool IsEqualTo(object obj, double precision)
        {
            // Comparing GetType values requires exactly the same runtime type, so an instance of a
            // derived class never equals a base instance.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            Location other = (Location)obj;
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Points use the caller's precision, while axis directions use this fixed tolerance.
            // The axes are normalized first, so matrices that differ only in scale compare equal.
            double vectorTolerance = 1e-05;
            Tolerance tol = new Tolerance(precision, vectorTolerance);
            if (!Origin.IsEqualTo(other.Origin, tol))
            {
                return false;
            }
            Vector3d[] otherAxes = GetNormalAxes(other._lcs);
            Vector3d[] axes = GetNormalAxes(_lcs);
            if (!axes[0].IsEqualTo(otherAxes[0], tol))
            {
                return false;
            }
            if (!axes[1].IsEqualTo(otherAxes[1], tol))
            {
                return false;
            }
            if (!axes[2].IsEqualTo(otherAxes[2], tol))
            {
                return false;
            }
            return true;
        }

        public override string ToString()
        {
            return string.Format("Origin: {0}, XAxis: {1}, YAxis: {2}, ZAxis: {3}.", Origin, Axes.X, Axes.Y, Axes.Z);
        }

        /// <summary>
        /// Reads the first three columns of the upper 3x3 block as the axes and normalizes each
        /// one; the translation column and any scale are ignored.
        /// </summary>
        private static Vector3d[] GetNormalAxes(Matrix3d m)
        {
            return new[]
            {
                new Vector3d(m[0, 0], m[1, 0], m[2, 0]).GetNormal(),
                new Vector3d(m[0, 1], m[1, 1], m[2, 1]).GetNormal(),
                new Vector3d(m[0, 2], m[1, 2], m[2, 2]).GetNormal()
            };
        }

        public class AxesCollection
        {
            /// <summary>
            /// The axes are read from the owner's matrix at each access, so they reflect a later
            /// change made through Lcs.
            /// </summary>
            private readonly Location _owner;

            public AxesCollection(Location owner)
            {
                _owner = owner;
            }

            public Vector3d X
            {
                get
                {
                    return GetNormalAxes(_owner._lcs)[0];
                }
            }

            public Vector3d Y
            {
                get
                {
                    return GetNormalAxes(_owner._lcs)[1];
                }
            }

            public Vector3d Z
            {
                get
                {
                    return GetNormalAxes(_owner._lcs)[2];
                }
            }

            public bool IsDefault(Tolerance tol)
            {
                Vector3d[] axes = GetNormalAxes(_owner._lcs);
                // Each normalized axis must match its world axis within tol; Location.Identity
                // passes this check.
                return axes[0].IsEqualTo(Vector3d.XAxis, tol)
                    && axes[1].IsEqualTo(Vector3d.YAxis, tol)
                    && axes[2].IsEqualTo(Vector3d.ZAxis, tol);
            }
        }
    }
}
