/*
 * Maps between a slab's pivot axis with slope angle and a Plane3d. Convert builds the plane from
 * the slab; Fill goes the other way, first turning the plane's U direction horizontal with
 * AlignUDirToXOYPlane, then folding the measured slope into 0 to 90 degrees and reporting the fold
 * through two flags.
 */
using Pelvira.Geometry;
using Pelvira.Bim;
using System;

namespace Pelvira.Architecture.Ifc.Tools
{
    class Plane3dToSlabConverter
    {
        public Plane3d Convert(SlabBaseNode slab)
        {
            Point3d startPoint = slab.PivotAxisStartPoint;
            Point3d endPoint = slab.PivotAxisEndPoint;
            
            Vector3d axisDir = startPoint.GetVectorTo(endPoint);
            // The perpendicular to the axis is turned about the axis by minus the slope, so the
            // plane tilts by SlopeDegreeAngle around the pivot line.
            Vector3d localXAxis = axisDir.GetPerpendicularVector();
            localXAxis = localXAxis.RotateBy(Util.AtoR(-slab.SlopeDegreeAngle), axisDir);
            return new Plane3d(slab.PivotAxisStartPoint, axisDir, localXAxis);
        }

        public void Fill(Plane3d fromPlane, out Point3d startPoint, out Point3d endPoint, out double slopeDegreeAngle, out bool isInverseEdgeAngle, out bool isReversedAlignment)
        {
            var plane = AlignUDirToXOYPlane(fromPlane);

            Vector3d v2 = plane.DirU.RotateBy(System.Math.PI / 2.0, Vector3d.ZAxis);
            // Angle from DirV to the horizontal perpendicular of DirU, measured about DirU.
            double vAngle = plane.DirV.GetAngleTo(v2, plane.DirU);

            slopeDegreeAngle = Util.RtoA(vAngle);

            bool inverseConvertion = false;
            bool reverseConvertion = false;

            // Folds: 0 to 90 unchanged; [270, 360) inverse, 300 becomes 60; [180, 270) reversed,
            // 200 becomes 20; (90, 180) both, 120 becomes 60. Any other value keeps both flags
            // false and the angle as is.
            if (Util.FLE(0.0, slopeDegreeAngle) && Util.FLE(slopeDegreeAngle, 90.0))
            {
                inverseConvertion = false;
                reverseConvertion = false;
            }
            else if (270.0 <= slopeDegreeAngle && slopeDegreeAngle < 360.0)
            {
                inverseConvertion = true;
                reverseConvertion = false;
                slopeDegreeAngle = 360.0 - slopeDegreeAngle;
            }
            else if (180.0 <= slopeDegreeAngle && slopeDegreeAngle < 270.0)
            {
                inverseConvertion = false;
                reverseConvertion = true;
                slopeDegreeAngle = slopeDegreeAngle - 180.0;
            }
            else if (90.0 < slopeDegreeAngle && slopeDegreeAngle < 180.0)
            {
                inverseConvertion = true;
                reverseConvertion = true;
                slopeDegreeAngle = 180.0 - slopeDegreeAngle;
            }

            // Start is the plane origin dropped to Z = 0; an inverse fold points the end the
            // opposite way along DirU.
            startPoint = new Point3d(plane.Origin.X, plane.Origin.Y, 0.0);
            if (inverseConvertion)
                endPoint = startPoint - plane.DirU;
            else
                endPoint = startPoint + plane.DirU;

            isInverseEdgeAngle = inverseConvertion;
            isReversedAlignment = reverseConvertion;
        }

        Plane3d AlignUDirToXOYPlane(Plane3d plane)
        {
            
            double nx, ny, nz, d;
            plane.GetCoefficients(out nx, out ny, out nz, out d);

            // A normal with no X or Y part means a horizontal plane, which is returned unchanged.
            if (Util.FEQ(nx, 0.0) && Util.FEQ(ny, 0.0))
                return plane;

            double z0 = plane.Origin.Z;
            double newX;
            double newY;
            // Solves nx·x + ny·y + nz·z + d = 0 for a second point at the origin's height by
            // stepping X by 1, or Y by 1 when ny is exactly 0, so DirU is horizontal; nx=1, ny=0,
            // nz=1, d=0 at the origin gives point (0, 1, 0).
            if (ny != 0.0)
            {
                newX = plane.Origin.X + 1.0;
                newY = (-d - nz * z0 - nx * newX) / ny;
            }
            else
            {
                newY = plane.Origin.Y + 1.0;
                newX = (-d - nz * z0 - ny * newY) / nx;
            }
            Point3d p1 = new Point3d(newX, newY, z0);
            Vector3d dirU = plane.Origin.GetVectorTo(p1);
            Vector3d dirV = plane.Normal.CrossProduct(dirU);
            
            return new Plane3d(plane.Origin, dirU, dirV);
        }
    }
}
