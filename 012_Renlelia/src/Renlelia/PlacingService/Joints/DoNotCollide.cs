/*
 * Pushes two placed objects apart until their bounding blocks no longer overlap. Solve does
 * nothing once IsValid holds. Otherwise it moves the objects in opposite directions along the line
 * between their centers, by the depth estimate plus scale. IsEnd is false and the weight is
 * int.MaxValue.
 */
using System;
using System.Linq;

using Renlelia.PlacingService.Wrappers;
using Pelvira.Geometry;

namespace Renlelia.PlacingService.Joints
{
    /// <summary>
    /// запрещает смешение изображений
    /// </summary>
    internal sealed class DoNotCollide : IJoint
    {
        /// <summary>
        /// Shared by every instance and used only when the two centers coincide.
        /// </summary>
        static readonly Random random = new Random();
        /// <summary>
        /// Extra gap added to each push; it stays 0 when the two-argument constructor is used.
        /// </summary>
        double scale;
        PObject first, second;
        public int Weight
        {
            get { return int.MaxValue; }
        }
        public DoNotCollide(double scale, PObject first, PObject second)
        {

            this.scale = scale;
            this.first = first;
            this.second = second;
        }
        public DoNotCollide(PObject first, PObject second)
        {
            this.first = first;
            this.second = second;
        }

        public bool IsValid
        {
            get
            {
                return first.BoundBlock.IsDisjoint(second.BoundBlock, 0)
                    && first.BoundBlock.IsDisjoint_XOY(second.BoundBlock, 0);
            }
        }

        public bool IsHasSolution
        {
            get { return true; }
        }
        public bool IsEnd
        {
            get { return false; }
        }

        public void Solve(double power)
        {
            if (this.IsValid)
                return;
            BoundBlock fb = first.BoundBlock;
            BoundBlock sb = second.BoundBlock;

            Point3d fc = fb.Center;

            Vector3d v = sb.Center - fc;

            double dp = (depth(fb, sb) + scale);
            // Coincident centers give no direction, so a small random X/Y offset of at most 0.1
            // per axis is used instead, without normalizing it.
            if (Math.Abs(v.Length) < 0.0001)
                v = new Vector3d(random.NextDouble() * 0.1, random.NextDouble() * 0.1, 0);
            else
            {


                double l = Math.Sqrt(v.X * v.X + v.Y * v.Y + v.Z * v.Z);
                v.X /= l;
                v.Y /= l;
                v.Z /= l;

            }
            // Each object takes half of the push. If either is Fixed the factor is 1, because
            // every shown Move skips fixed objects and the other object must cover the whole
            // distance. Example: centers (0,0) and (3,4), depth 2, scale 0, power 1, neither
            // fixed: v = (0.6, 0.8), so second moves by (0.6, 0.8) and first by (-0.6, -0.8).
            double f = first.Fixed || second.Fixed ? 1 : 0.5;

            v.X *= Math.Min(1, Math.Max(0, power)) * f * dp;
            v.Y *= Math.Min(1, Math.Max(0, power)) * f * dp;
            v.Z *= Math.Min(1, Math.Max(0, power)) * f * dp;

            second.Move(v);

            v.X *= -1;
            v.Y *= -1;
            v.Z *= -1;
            first.Move(v);


            first.update();
            second.update();
        }
        
        /// <summary>
        /// Measures a corner-to-corner distance chosen by where sb's center lies relative to fb's.
        /// When both offsets are positive it uses fb's maximum to sb's minimum; when both are
        /// non-positive, fb's minimum to sb's maximum. The two mixed cases share one path through
        /// sb.GetOrthogonal().
        /// </summary>
        static double depth(BoundBlock fb, BoundBlock sb)
        {
            Vector3d diff = sb.Center - fb.Center;
            if (diff.X > 0 && diff.Y > 0)
                return (fb.GetMaximumPoint() - sb.GetMinimumPoint()).Length;
            else if (diff.X > 0 && diff.Y <= 0)
            {
                sb = sb.GetOrthogonal();
                return (fb.GetMaximumPoint() - new Point3d(sb.GetMinimumPoint().X, sb.GetMaximumPoint().Y, 0)).Length;
            }
            else if (diff.X <= 0 && diff.Y > 0)
            {
                sb = sb.GetOrthogonal();
                return (fb.GetMaximumPoint() - new Point3d(sb.GetMinimumPoint().X, sb.GetMaximumPoint().Y, 0)).Length;
            }
            else
            {
                return (fb.GetMinimumPoint() - sb.GetMaximumPoint()).Length;
            }
        }
    }
}
