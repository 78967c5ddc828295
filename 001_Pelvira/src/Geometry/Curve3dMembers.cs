using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Pelvira.Engine;

namespace Pelvira.Geometry
{
    /// <summary>
    /// Members of Curve3d that the plug-ins use: 023's Closed, and the ends of a bounded curve
    /// (Point3d.Unknown for an unbounded one), which no copy holds.
    /// </summary>
    public partial class Curve3d
    {
        public bool Closed
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return IsClosed(); }
        }

        public Point3d StartPoint
        {
            get { return Crv.Bounded ? Crv.StartPoint : Point3d.Unknown; }
        }

        public Point3d EndPoint
        {
            get { return Crv.Bounded ? Crv.EndPoint : Point3d.Unknown; }
        }

        /// <summary>
        /// The parameter at a length along the curve from a parameter, forwards (towards the end)
        /// or backwards; the end of the curve where it is shorter than that.
        /// </summary>
        public double ParamAtLength(double fromParam, double length, [MarshalAs(UnmanagedType.U1)] bool forward)
        {
            GeCurve c = Crv;
            double near = fromParam, far = forward ? c.Upper : c.Lower;
            for (int i = 0; i < 60; i++)
            {
                double mid = (near + far) / 2.0;
                if (c.LengthBetween(Math.Min(fromParam, mid), Math.Max(fromParam, mid)) < length)
                    near = mid;
                else
                    far = mid;
            }
            return (near + far) / 2.0;
        }

        /// <summary>The first derivative at a parameter (kept within the curve); false where it is zero.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetFirstDeriv(double param, ref Vector3d deriv)
        {
            GeCurve c = Crv;
            deriv = c.Deriv(Math.Max(c.Lower, Math.Min(c.Upper, param)));
            return !deriv.IsZeroLength();
        }

        /// <summary>The first derivative at the point of the curve nearest to a point.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetFirstDeriv(Point3d pnt, ref Vector3d deriv)
        {
            return GetFirstDeriv(Crv.ParamOf(pnt), ref deriv);
        }

        /// <summary>The simple pieces of the curve (the segments of a polyline), with the index of each.</summary>
        public List<Curve3d> Explode(ref int[] indexes)
        {
            List<Curve3d> pieces = new List<Curve3d>();
            foreach (KeyValuePair<GeCurve, double> piece in Crv.Pieces())
                pieces.Add(Wrap((GeCurve)piece.Key.Copy()));
            indexes = new int[pieces.Count];
            for (int i = 0; i < indexes.Length; i++)
                indexes[i] = i;
            return pieces;
        }

        /// <summary>Turns the curve to run from its end to its start; the curve itself is returned.</summary>
        public Curve3d ReverseParam()
        {
            GePline pline = Crv as GePline;
            if (pline == null)
            {
                Attach(GePline.Reverse(Crv));
                return this;
            }
            GePline back = new GePline { Normal = pline.Normal, Closed = pline.Closed };
            for (int i = pline.SegmentCount - 1; i >= 0; i--)
                back.AddSegment(GePline.Reverse(pline.Segment(i)), 0, 0, Tolerance.Global.EqualPoint);
            Attach(back);
            return this;
        }
    }
}
