using System;

namespace Pelvira.Geometry
{
    /// <summary>
    /// The members of Tolerance that callers use beside those of its serializable body.
    /// </summary>
    public partial struct Tolerance
    {
        /// <summary>The tolerance used where a caller gives none.</summary>
        public static Tolerance Global
        {
            get { return new Tolerance(1e-10, 1e-10); }
        }

        /// <summary>One value for both points and vectors.</summary>
        public Tolerance(double equalPoint)
            : this(equalPoint, equalPoint)
        {
        }

        /// <summary>The native tolerance (scratch memory read by the callee at once).</summary>
        internal unsafe McGeTol* op_Implicit()
        {
            double* p = (double*)Pelvira.Engine.GeScratch.Take(2);
            p[0] = m_equalPoint;
            p[1] = m_equalVector;
            return (McGeTol*)p;
        }

        /// <summary>True when the points are no farther apart than EqualPoint.</summary>
        public bool EqualPoints(Point3d p1, Point3d p2)
        {
            return p1.IsEqualTo(p2, this);
        }
    }
}
