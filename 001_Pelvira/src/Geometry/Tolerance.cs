using System;
using Pelvira.Geometry;

namespace Pelvira.Geometry
{
    /// <summary>
    /// The members of Tolerance that callers use beside those of its serializable body.
    /// </summary>
    public partial struct Tolerance
    {
        internal double m_equalVector;
        internal double m_equalPoint;

        public Tolerance(double equalPoint, double equalVector)
        {
            m_equalPoint = equalPoint;
            m_equalVector = equalVector;
        }

        public double EqualPoint { get { return m_equalPoint; } }
        public double EqualVector { get { return m_equalVector; } }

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

        /// <summary>True when the points are no farther apart than EqualPoint.</summary>
        public bool EqualPoints(Point3d p1, Point3d p2)
        {
            return p1.IsEqualTo(p2, this);
        }
    }
}
