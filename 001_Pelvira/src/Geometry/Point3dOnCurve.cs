using System;
using Pelvira.Engine;

namespace Pelvira.Geometry
{
    /// <summary>
    /// The members of the point entities beside their native shells (McStream.cs): the point,
    /// and for a point on a curve its curve and parameter.
    /// </summary>
    public partial class Point3dOnCurvEnt
    {
        /// <summary>The point in space.</summary>
        public Point3d Pnt3d
        {
            get { return ((GePointEnt)GeObj).Point; }
        }

        public override GeEntityId Type
        {
            get { return GeEntityId.gePointEnt3d; }
        }
    }

    public partial class Point3dOnCurve
    {
        internal GePointOnCurve Poc
        {
            get { return (GePointOnCurve)GeObj; }
        }

        /// <summary>The point at the start of the curve.</summary>
        public Point3dOnCurve(Curve3d crv)
            : this(crv, crv.Crv.Lower)
        {
        }

        /// <summary>The point of the curve at the parameter.</summary>
        public Point3dOnCurve(Curve3d crv, double param)
            : base(GeEntityDelFlag.kOwnIt)
        {
            Attach(new GePointOnCurve(crv.Crv, param));
            m_pExtGeomCnt = crv;
        }

        public override GeEntityId Type
        {
            get { return GeEntityId.gePointOnCurve3d; }
        }

        /// <summary>The curve the point lies on.</summary>
        public Curve3d Curve
        {
            get { return m_pExtGeomCnt as Curve3d ?? Curve3d.Wrap((GeCurve)Poc.Curve.Copy()); }
        }

        public double Parameter
        {
            get { return Poc.Param; }
            set { Poc.Param = value; }
        }
    }

    public partial class Position3d
    {
        public Position3d(Point3d pnt)
            : base(GeEntityDelFlag.kOwnIt)
        {
            Attach(new GePosition(pnt));
        }

        public Position3d()
            : this(Point3d.Origin)
        {
        }

        public override GeEntityId Type
        {
            get { return GeEntityId.gePosition3d; }
        }
    }
}
