namespace Pelvira.Architecture.Ifc.Tools
{
    using Pelvira.Geometry;
    using LorreVan;
    using System;
    using Util = Multicad.Util;

    internal class Plane3dToSlabConverter
    {
        /// <summary>
        /// The plane passes through the pivot start with U along the pivot axis. V is a
        /// perpendicular to the axis turned by the negative slope around the axis.
        /// </summary>
        public Plane3d Convert(SlabBaseNode slab)
        {
            Vector3d axis = slab.PivotAxisStartPoint.GetVectorTo(slab.PivotAxisEndPoint);
            Vector3d horizontal = axis.GetPerpendicularVector();
            horizontal = horizontal.RotateBy(Util.A2R(-slab.SlopeDegreeAngle), axis);
            Plane3d plane = new Plane3d(slab.PivotAxisStartPoint, axis, horizontal);

            return plane;
        }

        /// <summary>
        /// Reverses Convert by recovering the pivot axis on Z = 0, a slope folded into 0..90
        /// degrees, and the two flags that record the fold.
        /// </summary>
        public void Fill(Plane3d fromPlane, out Point3d startPoint, out Point3d endPoint,
            out double slopeDegreeAngle, out bool isInverseEdgeAngle, out bool isReversedAlignment)
        {
            // От положения плиты зависит интерпретация результата вычисления угола наклона.
            // Поэтому сначало нужно перевести плиту в положение наклона. //
            Plane3d planeInHorizont = AlignUDirToXOYPlane(fromPlane);
            // zeroSlope is U turned 90 degrees about Z. The angle from it to V, measured around U,
            // gives a raw slope between 0 and 360.
            Vector3d zeroSlope = planeInHorizont.DirU.RotateBy((Math.PI / 2), Vector3d.ZAxis);
            double rad = planeInHorizont.DirV.GetAngleTo(zeroSlope, planeInHorizont.DirU);
            slopeDegreeAngle = Util.R2A(rad);

            bool isInverse = false;
            isReversedAlignment = false;
            // Folds the raw angle into 0..90. For example, 300 becomes 60 inverse, 200 becomes 20
            // reversed, and 120 becomes 60 inverse and reversed. Exactly 90 takes this first
            // branch.
            if (Util.FLE(0, slopeDegreeAngle) && Util.FLE(slopeDegreeAngle, 90))
            {
                isInverse = false;
                isReversedAlignment = false;
            }
            else if ((270 <= slopeDegreeAngle) && (slopeDegreeAngle < 360))
            {
                isInverse = true;
                isReversedAlignment = false;
                slopeDegreeAngle = 360 - slopeDegreeAngle;
            }
            else if ((180 <= slopeDegreeAngle) && (slopeDegreeAngle < 270))
            {
                isInverse = false;
                isReversedAlignment = true;
                slopeDegreeAngle = slopeDegreeAngle - 180;
            }
            else if ((90 < slopeDegreeAngle) && (slopeDegreeAngle < 180))
            {
                isInverse = true;
                isReversedAlignment = true;
                slopeDegreeAngle = 180 - slopeDegreeAngle;
            }

            // The start point is dropped to Z = 0, and the end point lies one DirU along the axis,
            // or against it when inverse.
            startPoint = new Point3d(planeInHorizont.Origin.X, planeInHorizont.Origin.Y, 0);
            if (isInverse)
            {
                endPoint = startPoint - planeInHorizont.DirU;
            }
            else
            {
                endPoint = startPoint + planeInHorizont.DirU;
            }

            isInverseEdgeAngle = isInverse;
        }

        /// <summary>
        /// A horizontal plane (a and b both zero) is returned unchanged. Otherwise U is replaced by
        /// a horizontal direction in the plane at the origin's height.
        /// </summary>
        private Plane3d AlignUDirToXOYPlane(Plane3d plane)
        {
            double a, b, c, d;
            plane.GetCoefficients(out a, out b, out c, out d);

            if (Util.FEQ(a, 0) && Util.FEQ(b, 0))
            {
                return plane;
            }

            double x, y;
            double z = plane.Origin.Z;

            // XxA + YxB + ZxC + d = 0 - уравнение плоскости, описывающее _этот_ наклон.
            // Теперь же нужно считать как эта плоскость должна лежать без наклона.
            // Чтобы это определить нужно наклонить ее к XOY + 90градусов:
            // Для этого необходимо рассмотреть составить вектор BP(x-x0,y-y0,z-z0), а затем
            // вычислить normal * BP*x = 0 и тем самым получить искомую плоскость.
            // То есть задача сводится к вычислению x, y, z точки P.
            // Пользуясь тем, что z считается равным нулю нужно получить x, y.
            if (b != 0)
            {
                x = plane.Origin.X + 1;
                y = (-d - c * z - a * x) / b;
            }
            else
            {
                y = plane.Origin.Y + 1;
                x = (-d - c * z - b * y) / a;
            }

            Point3d lowerPoint = new Point3d(x, y, z);
            Vector3d lowerDirection = plane.Origin.GetVectorTo(lowerPoint);
            // Perpendicular to both the normal and the horizontal U, so V runs up the slope within
            // the plane.
            Vector3d verticalDirection = plane.Normal.CrossProduct(lowerDirection);
            Plane3d newPlane = new Plane3d(plane.Origin, lowerDirection, verticalDirection);

            return newPlane;
        }
    }
}
