/*
 * Wraps a native plane held in GeObj and answers plane queries from it: normal, origin, axes,
 * projections, distances, parallelism and crossing with a line. Every query goes through Pln,
 * which casts GeObj to GePlane, so the attached object must be a GePlane. Plane3d's constructors
 * create that GePlane themselves and attach it with the kOwnIt flag. Line crossing first rejects
 * directions nearly in the plane, then projects along the line and keeps the point only when it
 * lies within the line.
 */
using System;
using System.Runtime.InteropServices;
using Pelvira.Engine;

namespace Pelvira.Geometry
{
    /// <summary>The members of the planar entities beside their native shells.</summary>
    public partial class PlaneEnt3d
    {
        internal GePlane Pln
        {
            get { return (GePlane)GeObj; }
        }

        public override GeEntityId Type
        {
            get { return GeEntityId.gePlanarEnt; }
        }

        public Vector3d Normal
        {
            get { return Pln.Normal; }
        }

        public Point3d PointOnPlane
        {
            get { return Pln.Origin; }
        }

        public Point3d Origin
        {
            get { return Pln.Origin; }
        }

        /// <summary>The first axis of the plane's coordinate system.</summary>
        public Vector3d DirU
        {
            get { return Pln.U; }
        }

        /// <summary>The second axis of the plane's coordinate system.</summary>
        public Vector3d DirV
        {
            get { return Pln.V; }
        }

        internal void GetAxes(out Vector3d u, out Vector3d v)
        {
            u = Pln.U;
            v = Pln.V;
        }

        public void GetCoordSystem(ref Point3d origin, ref Vector3d axis1, ref Vector3d axis2)
        {
            origin = Pln.Origin;
            axis1 = Pln.U;
            axis2 = Pln.V;
        }

        public Point3d ClosestPointTo(Point3d pnt)
        {
            // Projecting along the normal moves the point straight onto the plane, which gives the
            // nearest point.
            return Pln.Project(pnt, Pln.Normal);
        }

        public Point3d ClosestPointTo(Point3d pnt, Tolerance tol)
        {
            return ClosestPointTo(pnt);
        }

        public double DistanceTo(Point3d pnt)
        {
            // The absolute value drops the side, so a point 2 units below the plane gives 2.
            return Math.Abs(Pln.SignedDistance(pnt));
        }

        /// <summary>The distance to the point, positive on the side the normal points to.</summary>
        public double SignedDistanceTo(Point3d pnt)
        {
            return Pln.SignedDistance(pnt);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsParallelTo(PlaneEnt3d plane)
        {
            return IsParallelTo(plane, Tolerance.Global);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsParallelTo(PlaneEnt3d plane, Tolerance tol)
        {
            // Only the normals are compared, so two parallel planes at different offsets still
            // give true.
            return Normal.IsParallelTo(plane.Normal, tol);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IntersectWith(LineEnt3d line, out Point3d pnt)
        {
            return IntersectWith(line, out pnt, Tolerance.Global);
        }

        /// <summary>Where the line (within its bounds) crosses the plane.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IntersectWith(LineEnt3d line, out Point3d pnt, Tolerance tol)
        {
            // An out parameter must be assigned on every path, so a false result leaves pnt at
            // Origin.
            pnt = Point3d.Origin;
            Vector3d dir = line.Direction;
            // A direction nearly perpendicular to the normal means the line runs along the plane;
            // for example, direction (1,0,0) against normal (0,0,1) gives a dot product of 0, and
            // the method returns false.
            if (Math.Abs(dir.DotProduct(Normal)) <= tol.EqualVector)
                return false;
            // Sliding the line's point along its own direction onto the plane gives where the
            // infinite line crosses the plane.
            pnt = Pln.Project(line.PointOnLine, dir);
            return line.IsOn(pnt, tol);
        }
    }

    public partial class Plane3d
    {
        /// <summary>The XY plane.</summary>
        public Plane3d()
            : this(Point3d.Origin, Vector3d.ZAxis)
        {
        }

        public Plane3d(Point3d origin, Vector3d normal)
            : base(GeEntityDelFlag.kOwnIt)
        {
            // With kOwnIt passed to the base, this wrapper owns the GePlane it creates here.
            Attach(new GePlane(origin, normal));
        }

        /// <summary>The plane through origin spanned by the axes u and v.</summary>
        public Plane3d(Point3d origin, Vector3d uAxis, Vector3d vAxis)
            : base(GeEntityDelFlag.kOwnIt)
        {
            Attach(new GePlane(origin, uAxis, vAxis));
        }

        public override GeEntityId Type
        {
            get { return GeEntityId.gePlane; }
        }
    }
}
