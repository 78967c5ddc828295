using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Pelvira.Engine;

namespace Pelvira.Geometry
{
    /// <summary>The members of BoundBlock beside its native shell: corners, centre, disjointness and serialization.</summary>
    public sealed unsafe partial class BoundBlock
    {
        internal GeBoundBlock Box
        {
            get { return GeHandles.Get<GeBoundBlock>(m_pboundBlock); }
        }

        ~BoundBlock()
        {
            Dispose(false);
        }

        private BoundBlock(SerializationInfo info, StreamingContext context)
            : this()
        {
            SetArray((double[])info.GetValue("Box", typeof(double[])));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Box", ToArray(), typeof(double[]));
        }

        /// <summary>The corner with the smallest coordinates.</summary>
        public Point3d GetMinimumPoint()
        {
            return Box.Min();
        }

        /// <summary>The corner with the largest coordinates.</summary>
        public Point3d GetMaximumPoint()
        {
            return Box.Max();
        }

        /// <summary>Extends the box to hold the other one too.</summary>
        public BoundBlock MergeWith(BoundBlock other)
        {
            if ((object)other != null && other.IsValid)
                foreach (Point3d p in other.Box.Corners())
                    Box.ExtendTo(p);
            return this;
        }

        /// <summary>The centre of the box.</summary>
        public Point3d Center
        {
            get { return Box.BasePoint + (Box.Dir[0] + Box.Dir[1] + Box.Dir[2]) / 2.0; }
        }

        /// <summary>
        /// True when the boxes do not overlap seen along Z (in the XY plane), a gap larger than
        /// the tolerance between them.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsDisjoint_XOY(BoundBlock other, double tol)
        {
            if (!IsValid || (object)other == null || !other.IsValid)
                return true;
            Point3d min1 = GetMinimumPoint(), max1 = GetMaximumPoint(), min2 = other.GetMinimumPoint(), max2 = other.GetMaximumPoint();
            return min1.X > max2.X + tol || min2.X > max1.X + tol || min1.Y > max2.Y + tol || min2.Y > max1.Y + tol;
        }

        /// <summary>Flags, base point and the three edges as 13 numbers.</summary>
        internal double[] ToArray()
        {
            GeBoundBlock b = Box;
            return new[] { b.Valid ? 1.0 : 0.0, b.Orthogonal ? 1.0 : 0.0, b.BasePoint.X, b.BasePoint.Y, b.BasePoint.Z,
                b.Dir[0].X, b.Dir[0].Y, b.Dir[0].Z, b.Dir[1].X, b.Dir[1].Y, b.Dir[1].Z, b.Dir[2].X, b.Dir[2].Y, b.Dir[2].Z };
        }

        internal static BoundBlock FromArray(double[] a)
        {
            BoundBlock bb = new BoundBlock();
            bb.SetArray(a);
            return bb;
        }

        private void SetArray(double[] a)
        {
            GeBoundBlock b = Box;
            b.Valid = a[0] != 0;
            b.Orthogonal = a[1] != 0;
            b.BasePoint = new Point3d(a[2], a[3], a[4]);
            b.Dir = new[] { new Vector3d(a[5], a[6], a[7]), new Vector3d(a[8], a[9], a[10]), new Vector3d(a[11], a[12], a[13]) };
        }

        public hresult OnMcSerialization(McSerializationInfo info)
        {
            if (null == info)
                return hresult.e_InvalidArg;
            info.AddVersion();
            info.Add("Box", ToArray());
            return hresult.s_Ok;
        }

        public hresult OnMcDeserialization(McSerializationInfo info)
        {
            if (null == info)
                return hresult.e_InvalidArg;
            hresult hr = info.ReadVersion();
            double[] box;
            if (hr != hresult.s_Ok)
                return hr;
            if (!info.GetValue("Box", out box))
                return hresult.e_Fail;
            SetArray(box);
            return hresult.s_Ok;
        }

        /// <summary>True when the boxes do not overlap (a gap between them along some axis).</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsDisjoint(BoundBlock other)
        {
            if (!IsValid || (object)other == null || !other.IsValid)
                return true;
            Point3d min1 = GetMinimumPoint(), max1 = GetMaximumPoint(), min2 = other.GetMinimumPoint(), max2 = other.GetMaximumPoint();
            return min1.X > max2.X || min2.X > max1.X || min1.Y > max2.Y || min2.Y > max1.Y || min1.Z > max2.Z || min2.Z > max1.Z;
        }

        /// <summary>From the base point to the opposite corner.</summary>
        public Vector3d Diagonal
        {
            get { return Box.Dir[0] + Box.Dir[1] + Box.Dir[2]; }
        }

        /// <summary>The minimum and the maximum point.</summary>
        public Point3d[] GetMinMaxPoints()
        {
            return new[] { GetMinimumPoint(), GetMaximumPoint() };
        }
    }
}
