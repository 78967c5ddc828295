/*
 * Converts between a slab's pivot axis with its slope and a geometric plane. Convert builds the
 * plane from the axis and the slope angle. Fill goes back from a plane to start and end points at
 * Z = 0, a slope folded into 0 to 90 degrees and two flags that record which quadrant the slope
 * came from.
 */
using Pelvira.Geometry;
using System;

namespace Pelvira.Architecture.Ifc.Tools
{
    internal class Plane3dToSlabConverter
    {
        public Pelvira.Geometry.Plane3d Convert(SlabBaseNode slab)
        {
            var dir1 = slab.PivotAxisStartPoint.GetVectorTo(slab.PivotAxisEndPoint);

            var dir2 = dir1.GetPerpendicularVector();
            // Tilts the perpendicular about the axis by the negative slope, which Util.AtoR
            // converts from degrees.
            dir2 = dir2.RotateBy(Util.AtoR(-slab.SlopeDegreeAngle), dir1);

            return new Pelvira.Geometry.Plane3d(slab.PivotAxisStartPoint, dir1, dir2);
        }

        public void Fill(Pelvira.Geometry.Plane3d fromPlane, out Point3d startPoint, out Point3d endPoint,
                         out double slopeDegreeAngle, out bool isInverseEdgeAngle, out bool isReversedAlignment)
        {
            // New plane, square to XOY.
            var alignedPlane = AlignUDirToXOYPlane(fromPlane);

            var dirU = alignedPlane.DirU;
            var perpToDirU = dirU.RotateBy(Math.PI / 2, Vector3d.ZAxis);
            // The slope is the angle from DirU's horizontal perpendicular to DirV, measured about
            // DirU.
            var radSlopeDegreeAngle = alignedPlane.DirV.GetAngleTo(perpToDirU, alignedPlane.DirU);
            slopeDegreeAngle = Util.RtoA(radSlopeDegreeAngle);

            bool cathetIsNegative = false;
            isReversedAlignment = false;
            // Folds the angle into 0 to 90 degrees. Example: 300 becomes 60 with a negative
            // cathetus, 200 becomes 20 with reversed alignment, and 120 becomes 60 with both flags
            // set.
            if (Util.FLE(0, slopeDegreeAngle) && Util.FLE(slopeDegreeAngle, 90))
            {
                cathetIsNegative = false;
                isReversedAlignment = false;
            }
            else if (270 <= slopeDegreeAngle && slopeDegreeAngle < 360)
            {
                cathetIsNegative = true;
                isReversedAlignment = false;
                slopeDegreeAngle = 360 - slopeDegreeAngle;
            }
            else if (180 <= slopeDegreeAngle && slopeDegreeAngle < 270)
            {
                cathetIsNegative = false;
                isReversedAlignment = true;
                slopeDegreeAngle = slopeDegreeAngle - 180;
            }
            else if (90 < slopeDegreeAngle && slopeDegreeAngle < 180)
            {
                cathetIsNegative = true;
                isReversedAlignment = true;
                slopeDegreeAngle = 180 - slopeDegreeAngle;
            }

            startPoint = new Point3d(alignedPlane.Origin.X, alignedPlane.Origin.Y, 0);
            // A negative cathetus puts the end point one DirU back from the start instead of
            // forward.
            if (cathetIsNegative)
                endPoint = startPoint - alignedPlane.DirU;
            else
                endPoint = startPoint + alignedPlane.DirU;
            isInverseEdgeAngle = cathetIsNegative;
        }

        Plane3d AlignUDirToXOYPlane(Plane3d plane)
        {
            // A * x + B * y + Col * z + D = 0
            double A, B, Col, D;
            plane.GetCoefficients(out A, out B, out Col, out D);

            // With A and B near zero the plane is horizontal. It is returned unchanged unless DirU
            // has a Z part, in which case it is rebuilt from its coefficients.
            if (Util.FEQ(A, 0) && Util.FEQ(B, 0)) // Plane is parallel to XOY.
            {
                var dirU = plane.DirU;
                if (dirU.Z != 0)
                    return new Plane3d(A, B, Col, D);
                else
                    return plane;
            }

            // New z coord, current unchanged.
            var h = plane.Origin.Z;

            // Вычисленные x и y so we'll has second point of DirU.
            double x, y;
            // Finds a second plane point at the origin's height by stepping 1 along X and solving
            // for Y. When B is zero it steps along Y and solves for X. Either way the new DirU is
            // horizontal.
            if (B != 0)
            {
                x = plane.Origin.X + 1;
                y = (-D - Col * h - A * x) / B;
            }
            else
            {
                y = plane.Origin.Y + 1;
                x = (-D - Col * h - B * y) / A;
            }

            var p = new Point3d(x, y, h);
            var newDirU = plane.Origin.GetVectorTo(p);
            // Normal × new DirU gives DirV, which keeps the same plane but with a horizontal first
            // axis.
            var dirV = plane.Normal.CrossProduct(newDirU);

            return new Plane3d(plane.Origin, newDirU, dirV);
        }
    }
}
