// Stand-in for the native geometric kernel: the curves, planes, intervals and bound blocks that the
// core's geometry classes (Pelvira.Geometry) wrapped, with the math done in managed code for lines,
// circular arcs and polylines made of them. Compiled into the core, where the native code was.
using System;
using System.Collections.Generic;
using Pelvira.Geometry;

namespace Pelvira.Engine
{
	/// <summary>A kernel object: every native geometry object can be copied and transformed.</summary>
	internal abstract class GeObject
	{
		public abstract GeObject Copy();

		public abstract void Transform(Matrix3d m);
	}

	/// <summary>A parametric curve on [Lower, Upper].</summary>
	internal abstract class GeCurve : GeObject
	{
		public abstract double Lower { get; }
		public abstract double Upper { get; }
		public virtual bool Bounded { get { return true; } }

		public abstract Point3d Eval(double t);

		/// <summary>The first derivative at t.</summary>
		public abstract Vector3d Deriv(double t);

		/// <summary>The parameter of the nearest point; bounded curves stay in their interval.</summary>
		public abstract double ParamOf(Point3d p);

		/// <summary>The curve offset by d towards planeNormal x tangent; null when it shrinks to nothing.</summary>
		public abstract GeCurve Offset(double d, Vector3d planeNormal, double eqPoint);

		/// <summary>The part between t0 and t1 (t0 &lt; t1).</summary>
		public abstract GeCurve Sub(double t0, double t1);

		public abstract double LengthBetween(double t0, double t1);

		/// <summary>Points whose box bounds the curve (ends and the extreme points of arcs).</summary>
		public abstract List<Point3d> ExtentPoints();

		public Point3d StartPoint { get { return Eval(Lower); } }
		public Point3d EndPoint { get { return Eval(Upper); } }
		public double Length { get { return LengthBetween(Lower, Upper); } }

		public Point3d ClosestPoint(Point3d p)
		{
			return Eval(ParamOf(p));
		}

		public double DistanceTo(Point3d p)
		{
			return ClosestPoint(p).DistanceTo(p);
		}

		public bool IsOn(Point3d p, double eqPoint)
		{
			return DistanceTo(p) <= eqPoint;
		}

		public virtual bool IsClosed(double eqPoint)
		{
			return Bounded && StartPoint.IsEqualTo(EndPoint, new Tolerance(eqPoint, eqPoint));
		}

		/// <summary>The parameter of the nearest of 257 points along the curve (for curves without a closed form).</summary>
		protected double SampledParamOf(Point3d p)
		{
			double best = Lower, bestD = double.MaxValue;
			const int n = 256;
			for (int i = 0; i <= n; i++)
			{
				double t = Lower + (Upper - Lower) * i / n;
				double d = Eval(t).DistanceTo(p);
				if (d < bestD)
				{
					bestD = d;
					best = t;
				}
			}
			return best;
		}

		/// <summary>The length of a chain of 128 chords between the parameters.</summary>
		protected double SampledLength(double t0, double t1)
		{
			double len = 0.0;
			const int n = 128;
			for (int i = 0; i < n; i++)
				len += Eval(t0 + (t1 - t0) * i / n).DistanceTo(Eval(t0 + (t1 - t0) * (i + 1) / n));
			return len;
		}

		/// <summary>
		/// A point tolerance for comparing points computed near p: relative to the size of the
		/// coordinates once they exceed 1, so that far from the origin the rounding of doubles
		/// stays within it.
		/// </summary>
		public static double Scaled(double eqPoint, Point3d p)
		{
			return eqPoint * Math.Max(1.0, Math.Max(Math.Abs(p.X), Math.Max(Math.Abs(p.Y), Math.Abs(p.Z))));
		}

		/// <summary>The simple pieces (lines and arcs) of the curve, each with the curve's parameter range.</summary>
		public virtual IEnumerable<KeyValuePair<GeCurve, double>> Pieces()
		{
			yield return new KeyValuePair<GeCurve, double>(this, 0.0);
		}
	}

	/// <summary>Unbounded line through Origin along Dir (unit); the parameter is the distance along Dir.</summary>
	internal sealed class GeLine : GeCurve
	{
		public Point3d Origin;
		public Vector3d Dir;

		public GeLine(Point3d origin, Vector3d dir)
		{
			Origin = origin;
			Dir = dir.GetNormal();
		}

		public override double Lower { get { return double.NegativeInfinity; } }
		public override double Upper { get { return double.PositiveInfinity; } }
		public override bool Bounded { get { return false; } }
		public override Point3d Eval(double t) { return Origin + Dir * t; }
		public override Vector3d Deriv(double t) { return Dir; }
		public override double ParamOf(Point3d p) { return (p - Origin).DotProduct(Dir); }
		public override GeObject Copy() { return new GeLine(Origin, Dir); }

		public override void Transform(Matrix3d m)
		{
			Origin = Origin.TransformBy(m);
			Dir = Dir.TransformBy(m).GetNormal();
		}

		public override GeCurve Offset(double d, Vector3d n, double eqPoint)
		{
			return new GeLine(Origin + n.CrossProduct(Dir).GetNormal() * d, Dir);
		}

		public override GeCurve Sub(double t0, double t1) { return new GeLineSeg(Eval(t0), Eval(t1)); }
		public override double LengthBetween(double t0, double t1) { return Math.Abs(t1 - t0); }
		public override List<Point3d> ExtentPoints() { return new List<Point3d> { Origin }; }
	}

	/// <summary>
	/// Line segment from P0 to P1; the parameter runs from T0 to T1 (0 to 1 for a new segment; a
	/// part split off keeps the parameters of the segment it was cut from).
	/// </summary>
	internal sealed class GeLineSeg : GeCurve
	{
		public Point3d P0, P1;
		public double T0 = 0.0, T1 = 1.0;

		public GeLineSeg(Point3d p0, Point3d p1)
		{
			P0 = p0;
			P1 = p1;
		}

		public GeLineSeg(Point3d p0, Point3d p1, double t0, double t1)
			: this(p0, p1)
		{
			T0 = t0;
			T1 = t1;
		}

		public override double Lower { get { return T0; } }
		public override double Upper { get { return T1; } }
		public override Point3d Eval(double t) { return P0 + (P1 - P0) * ((t - T0) / (T1 - T0)); }
		public override Vector3d Deriv(double t) { return (P1 - P0) / (T1 - T0); }

		public override double ParamOf(Point3d p)
		{
			Vector3d d = P1 - P0;
			double len2 = d.LengthSqrd;
			if (len2 == 0.0)
				return T0;
			return T0 + (T1 - T0) * Math.Max(0.0, Math.Min(1.0, (p - P0).DotProduct(d) / len2));
		}

		public override GeObject Copy() { return new GeLineSeg(P0, P1, T0, T1); }

		public override void Transform(Matrix3d m)
		{
			P0 = P0.TransformBy(m);
			P1 = P1.TransformBy(m);
		}

		public override GeCurve Offset(double d, Vector3d n, double eqPoint)
		{
			Vector3d shift = n.CrossProduct(P1 - P0).GetNormal() * d;
			return new GeLineSeg(P0 + shift, P1 + shift, T0, T1);
		}

		public override GeCurve Sub(double t0, double t1) { return new GeLineSeg(Eval(t0), Eval(t1), t0, t1); }
		public override double LengthBetween(double t0, double t1) { return Math.Abs(t1 - t0) / (T1 - T0) * P0.DistanceTo(P1); }
		public override List<Point3d> ExtentPoints() { return new List<Point3d> { P0, P1 }; }
	}

	/// <summary>
	/// Circular arc about Center in the plane of Normal; the parameter is the angle from RefVec,
	/// counter-clockwise about Normal, from StartAng to EndAng.
	/// </summary>
	internal sealed class GeArc : GeCurve
	{
		public Point3d Center;
		public Vector3d Normal;
		public Vector3d RefVec;
		public double Radius;
		public double StartAng;
		public double EndAng;

		public GeArc(Point3d center, Vector3d normal, Vector3d refVec, double radius, double startAng, double endAng)
		{
			Center = center;
			Normal = normal.GetNormal();
			RefVec = refVec.OrthoProjectTo(Normal).GetNormal();
			if (RefVec.IsZeroLength())
				RefVec = Normal.GetPerpendicularVector();
			Radius = radius;
			StartAng = startAng;
			EndAng = endAng;
		}

		/// <summary>The arc from p0 to p1 whose bulge (tan of a quarter of the sweep) is taken about normal.</summary>
		public static GeCurve FromBulge(Point3d p0, Point3d p1, Vector3d normal, double bulge, double eqPoint)
		{
			Vector3d chord = p1 - p0;
			double len = chord.Length;
			if (Math.Abs(bulge) < 1e-12 || len <= eqPoint)
				return new GeLineSeg(p0, p1);
			Vector3d n = normal.GetNormal();
			Vector3d left = n.CrossProduct(chord).GetNormal();
			double h = len / 2.0 * (1.0 - bulge * bulge) / (2.0 * bulge);
			Point3d center = p0 + chord / 2.0 + left * h;
			double radius = len / 2.0 * (1.0 + bulge * bulge) / (2.0 * Math.Abs(bulge));
			Vector3d arcNormal = bulge > 0 ? n : -n;
			return new GeArc(center, arcNormal, p0 - center, radius, 0.0, 4.0 * Math.Atan(Math.Abs(bulge)));
		}

		public Vector3d YVec { get { return Normal.CrossProduct(RefVec); } }
		public override double Lower { get { return StartAng; } }
		public override double Upper { get { return EndAng; } }

		public override Point3d Eval(double t)
		{
			return Center + RefVec * (Radius * Math.Cos(t)) + YVec * (Radius * Math.Sin(t));
		}

		public override Vector3d Deriv(double t)
		{
			return RefVec * (-Radius * Math.Sin(t)) + YVec * (Radius * Math.Cos(t));
		}

		/// <summary>The angle of p in [StartAng, StartAng + 2pi).</summary>
		public double AngleOf(Point3d p)
		{
			Vector3d v = p - Center;
			double a = Math.Atan2(v.DotProduct(YVec), v.DotProduct(RefVec));
			while (a < StartAng)
				a += 2.0 * Math.PI;
			while (a >= StartAng + 2.0 * Math.PI)
				a -= 2.0 * Math.PI;
			return a;
		}

		public override double ParamOf(Point3d p)
		{
			double a = AngleOf(p);
			if (a <= EndAng)
				return a;
			// outside the sweep: the nearer end
			return Eval(StartAng).DistanceTo(p) <= Eval(EndAng).DistanceTo(p) ? StartAng : EndAng;
		}

		public override GeObject Copy() { return new GeArc(Center, Normal, RefVec, Radius, StartAng, EndAng); }

		public override void Transform(Matrix3d m)
		{
			Point3d c = Center.TransformBy(m);
			Vector3d x = RefVec.TransformBy(m);
			Vector3d y = YVec.TransformBy(m);
			Center = c;
			Radius = Radius * x.Length;
			Normal = x.CrossProduct(y).GetNormal();
			RefVec = x.GetNormal();
		}

		public override GeCurve Offset(double d, Vector3d n, double eqPoint)
		{
			// planeNormal x tangent points to the centre when the arc turns about planeNormal
			double r = Normal.DotProduct(n) >= 0 ? Radius - d : Radius + d;
			if (r <= eqPoint)
				return null;
			return new GeArc(Center, Normal, RefVec, r, StartAng, EndAng);
		}

		public override GeCurve Sub(double t0, double t1) { return new GeArc(Center, Normal, RefVec, Radius, t0, t1); }
		public override double LengthBetween(double t0, double t1) { return Math.Abs(t1 - t0) * Radius; }

		public override List<Point3d> ExtentPoints()
		{
			List<Point3d> pts = new List<Point3d> { StartPoint, EndPoint };
			// the extremes along each world axis that lie in the sweep
			foreach (Vector3d axis in new[] { Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis })
			{
				double a = axis.DotProduct(RefVec), b = axis.DotProduct(YVec);
				if (Math.Abs(a) < 1e-15 && Math.Abs(b) < 1e-15)
					continue;
				double t = Math.Atan2(b, a);
				foreach (double cand in new[] { t, t + Math.PI })
				{
					Point3d p = Eval(cand);
					if (AngleOf(p) <= EndAng)
						pts.Add(p);
				}
			}
			return pts;
		}
	}

	/// <summary>An elliptical arc; only evaluated (its offset and intersections are not computed).</summary>
	internal sealed class GeEllipArc : GeCurve
	{
		public Point3d Center;
		public Vector3d MajorAxis, MinorAxis;
		public double MajorRadius, MinorRadius, StartAng, EndAng;

		public GeEllipArc(Point3d center, Vector3d majorAxis, Vector3d minorAxis, double majorRadius, double minorRadius, double startAng, double endAng)
		{
			Center = center;
			MajorAxis = majorAxis.GetNormal();
			MinorAxis = minorAxis.GetNormal();
			MajorRadius = majorRadius;
			MinorRadius = minorRadius;
			StartAng = startAng;
			EndAng = endAng;
		}

		public override double Lower { get { return StartAng; } }
		public override double Upper { get { return EndAng; } }
		public override Point3d Eval(double t) { return Center + MajorAxis * (MajorRadius * Math.Cos(t)) + MinorAxis * (MinorRadius * Math.Sin(t)); }
		public override Vector3d Deriv(double t) { return MajorAxis * (-MajorRadius * Math.Sin(t)) + MinorAxis * (MinorRadius * Math.Cos(t)); }

		public override double ParamOf(Point3d p) { return SampledParamOf(p); }

		public override GeObject Copy() { return new GeEllipArc(Center, MajorAxis, MinorAxis, MajorRadius, MinorRadius, StartAng, EndAng); }

		public override void Transform(Matrix3d m)
		{
			Vector3d a = (MajorAxis * MajorRadius).TransformBy(m), b = (MinorAxis * MinorRadius).TransformBy(m);
			Center = Center.TransformBy(m);
			MajorAxis = a.GetNormal(); MajorRadius = a.Length;
			MinorAxis = b.GetNormal(); MinorRadius = b.Length;
		}

		public override GeCurve Offset(double d, Vector3d n, double eqPoint) { return null; }
		public override GeCurve Sub(double t0, double t1) { return new GeEllipArc(Center, MajorAxis, MinorAxis, MajorRadius, MinorRadius, t0, t1); }

		public override double LengthBetween(double t0, double t1) { return SampledLength(t0, t1); }

		public override List<Point3d> ExtentPoints()
		{
			List<Point3d> pts = new List<Point3d>();
			for (int i = 0; i <= 64; i++)
				pts.Add(Eval(StartAng + (EndAng - StartAng) * i / 64));
			return pts;
		}
	}

	/// <summary>
	/// A NURBS curve of control points, knots and weights, evaluated by de Boor's rule on
	/// [Lower, Upper]; the offset and the intersections of splines are not computed.
	/// </summary>
	internal sealed class GeNurbs : GeCurve
	{
		public int Degree;
		public List<Point3d> ControlPoints = new List<Point3d>();
		public List<double> Knots = new List<double>();
		public List<double> Weights = new List<double>();
		public List<Point3d> FitPoints = new List<Point3d>();
		private double lower = double.NaN, upper = double.NaN;

		/// <summary>The clamped uniform curve of the points (degree 1 through fit points).</summary>
		public static GeNurbs Through(IList<Point3d> points, int degree)
		{
			GeNurbs n = new GeNurbs { Degree = Math.Max(1, Math.Min(degree, points.Count - 1)) };
			n.ControlPoints.AddRange(points);
			int m = points.Count + n.Degree + 1;
			for (int i = 0; i < m; i++)
				n.Knots.Add(Math.Max(0, Math.Min(points.Count - n.Degree, i - n.Degree)));
			foreach (Point3d p in points)
				n.Weights.Add(1.0);
			return n;
		}

		public override double Lower { get { return double.IsNaN(lower) ? (Knots.Count > 0 ? Knots[Degree] : 0.0) : lower; } }
		public override double Upper { get { return double.IsNaN(upper) ? (Knots.Count > 0 ? Knots[Knots.Count - Degree - 1] : 0.0) : upper; } }

		public override Point3d Eval(double t)
		{
			int n = ControlPoints.Count;
			if (n == 0)
				return Point3d.Origin;
			t = Math.Max(Knots[Degree], Math.Min(Knots[n], t));
			int k = Degree;
			while (k < n - 1 && t >= Knots[k + 1])
				k++;
			double[] x = new double[Degree + 1], y = new double[Degree + 1], z = new double[Degree + 1], w = new double[Degree + 1];
			for (int j = 0; j <= Degree; j++)
			{
				Point3d p = ControlPoints[j + k - Degree];
				double wj = Weights.Count > j + k - Degree ? Weights[j + k - Degree] : 1.0;
				x[j] = p.X * wj; y[j] = p.Y * wj; z[j] = p.Z * wj; w[j] = wj;
			}
			for (int r = 1; r <= Degree; r++)
				for (int j = Degree; j >= r; j--)
				{
					double den = Knots[j + 1 + k - r] - Knots[j + k - Degree];
					double a = den == 0 ? 0 : (t - Knots[j + k - Degree]) / den;
					x[j] = (1 - a) * x[j - 1] + a * x[j];
					y[j] = (1 - a) * y[j - 1] + a * y[j];
					z[j] = (1 - a) * z[j - 1] + a * z[j];
					w[j] = (1 - a) * w[j - 1] + a * w[j];
				}
			return new Point3d(x[Degree] / w[Degree], y[Degree] / w[Degree], z[Degree] / w[Degree]);
		}

		public override Vector3d Deriv(double t)
		{
			double h = (Upper - Lower) * 1e-6;
			double a = Math.Max(Lower, t - h), b = Math.Min(Upper, t + h);
			return (Eval(b) - Eval(a)) / (b - a);
		}

		public override double ParamOf(Point3d p) { return SampledParamOf(p); }

		public override GeObject Copy()
		{
			GeNurbs c = (GeNurbs)MemberwiseClone();
			c.ControlPoints = new List<Point3d>(ControlPoints);
			c.Knots = new List<double>(Knots);
			c.Weights = new List<double>(Weights);
			c.FitPoints = new List<Point3d>(FitPoints);
			return c;
		}

		public override void Transform(Matrix3d m)
		{
			ControlPoints = ControlPoints.ConvertAll(p => p.TransformBy(m));
			FitPoints = FitPoints.ConvertAll(p => p.TransformBy(m));
		}

		public override GeCurve Offset(double d, Vector3d planeNormal, double eqPoint) { return null; }

		public override GeCurve Sub(double t0, double t1)
		{
			GeNurbs c = (GeNurbs)Copy();
			c.lower = t0;
			c.upper = t1;
			return c;
		}

		public override double LengthBetween(double t0, double t1) { return SampledLength(t0, t1); }

		public override List<Point3d> ExtentPoints() { return new List<Point3d>(ControlPoints); }
	}

	/// <summary>A curve offset by Distance in the plane of Normal.</summary>
	internal sealed class GeOffsetCurve : GeCurve
	{
		public GeCurve Source;
		public double Distance;
		public Vector3d Normal = Vector3d.ZAxis;

		private GeCurve Curve { get { return Source.Offset(Distance, Normal, 1e-12) ?? Source; } }
		public override double Lower { get { return Source.Lower; } }
		public override double Upper { get { return Source.Upper; } }
		public override Point3d Eval(double t) { return Curve.Eval(t); }
		public override Vector3d Deriv(double t) { return Curve.Deriv(t); }
		public override double ParamOf(Point3d p) { return Curve.ParamOf(p); }
		public override GeObject Copy() { return new GeOffsetCurve { Source = (GeCurve)Source.Copy(), Distance = Distance, Normal = Normal }; }
		public override void Transform(Matrix3d m) { Source.Transform(m); Normal = Normal.TransformBy(m).GetNormal(); }
		public override GeCurve Offset(double d, Vector3d n, double eqPoint) { return Source.Offset(Distance + d, n, eqPoint); }
		public override GeCurve Sub(double t0, double t1) { return Curve.Sub(t0, t1); }
		public override double LengthBetween(double t0, double t1) { return Curve.LengthBetween(t0, t1); }
		public override List<Point3d> ExtentPoints() { return Curve.ExtentPoints(); }
	}

	/// <summary>A polyline vertex: its point, the bulge of the segment that starts here, widths and user data.</summary>
	internal sealed class GeVertex
	{
		public Point3d Point;
		public double Bulge;
		public double StartWidth, EndWidth;
		/// <summary>A segment that is neither a line nor a bulge arc (an ellipse), or null.</summary>
		public GeCurve Curve;
		public ulong Data;
		public double RData;
		public long PersistentData;

		public GeVertex Clone()
		{
			GeVertex v = (GeVertex)MemberwiseClone();
			if (Curve != null)
				v.Curve = (GeCurve)Curve.Copy();
			return v;
		}
	}

	/// <summary>
	/// Polyline of vertices with bulges in the plane of Normal; segment i runs from vertex i to the
	/// next, and a closed polyline has a last segment back to vertex 0. The parameter of segment i
	/// runs from i to i + 1.
	/// </summary>
	internal sealed class GePline : GeCurve
	{
		public List<GeVertex> Vertices = new List<GeVertex>();
		public bool Closed;
		public Vector3d Normal = Vector3d.ZAxis;
		public double Thickness;
		public ulong UserData;
		public double ConstantWidth;

		public int SegmentCount
		{
			get
			{
				int n = Vertices.Count;
				if (n < 2)
					return 0;
				return Closed ? n : n - 1;
			}
		}

		public GeCurve Segment(int i)
		{
			GeVertex v = Vertices[i];
			Point3d next = Vertices[(i + 1) % Vertices.Count].Point;
			if (v.Curve != null)
				return (GeCurve)v.Curve.Copy();
			return GeArc.FromBulge(v.Point, next, Normal, v.Bulge, 1e-12);
		}

		/// <summary>Appends a segment: its start becomes a vertex (unless it continues the last one) and its end the next.</summary>
		public bool AddSegment(GeCurve seg, double sw, double ew, double eqPoint)
		{
			Tolerance tol = new Tolerance(eqPoint, eqPoint);
			Point3d s = seg.StartPoint, e = seg.EndPoint;
			GeVertex start;
			if (Vertices.Count > 0 && Vertices[Vertices.Count - 1].Point.IsEqualTo(s, tol))
				start = Vertices[Vertices.Count - 1];
			else
			{
				start = new GeVertex { Point = s };
				Vertices.Add(start);
			}
			SetSegmentShape(start, seg);
			start.StartWidth = sw;
			start.EndWidth = ew;
			Vertices.Add(new GeVertex { Point = e });
			return true;
		}

		/// <summary>
		/// Joins a curve (or another polyline) to the end or the start of this open polyline,
		/// reversed where it meets it the other way round; false when it meets neither end.
		/// </summary>
		public bool Join(GeCurve c, double eqPoint)
		{
			Tolerance tol = new Tolerance(c.Bounded ? Scaled(eqPoint, c.StartPoint) : eqPoint, eqPoint);
			GePline src = c as GePline;
			if (Vertices.Count == 0)
			{
				// a polyline of no points adds nothing
				if (src != null && src.Vertices.Count == 0)
					return false;
				if (src != null)
				{
					Vertices = src.Vertices.ConvertAll(v => v.Clone());
					Closed = src.Closed;
					Normal = src.Normal;
					return true;
				}
				// a closed arc (a circle): its two halves, the polyline closed
				GeArc arc = c as GeArc;
				if (arc != null && Math.Abs(arc.EndAng - arc.StartAng) > Math.PI && arc.StartPoint.IsEqualTo(arc.EndPoint, tol))
				{
					double half = (arc.StartAng + arc.EndAng) / 2.0;
					AddSegment(arc.Sub(arc.StartAng, half), 0, 0, eqPoint);
					AddSegment(arc.Sub(half, arc.EndAng), 0, 0, eqPoint);
					Vertices.RemoveAt(Vertices.Count - 1);
					Closed = true;
					return true;
				}
				return AddSegment(c, 0, 0, eqPoint);
			}
			if (Closed || (src != null && src.SegmentCount == 0))
				return false;
			Point3d first = Vertices[0].Point, last = Vertices[Vertices.Count - 1].Point;
			bool append = c.StartPoint.IsEqualTo(last, tol) || c.EndPoint.IsEqualTo(last, tol);
			bool prepend = !append && (c.EndPoint.IsEqualTo(first, tol) || c.StartPoint.IsEqualTo(first, tol));
			if (!append && !prepend)
				return false;
			bool reversed = append ? !c.StartPoint.IsEqualTo(last, tol) : !c.EndPoint.IsEqualTo(first, tol);
			List<GeCurve> segs = new List<GeCurve>();
			if (src != null)
				for (int i = 0; i < src.SegmentCount; i++)
					segs.Add(src.Segment(i));
			else
				segs.Add(c);
			if (reversed)
			{
				segs.Reverse();
				segs = segs.ConvertAll(Reverse);
			}
			if (append)
			{
				foreach (GeCurve seg in segs)
					AddSegment(seg, 0, 0, eqPoint);
			}
			else
			{
				for (int i = segs.Count - 1; i >= 0; i--)
				{
					GeVertex v = new GeVertex { Point = segs[i].StartPoint };
					SetSegmentShape(v, segs[i]);
					Vertices.Insert(0, v);
				}
			}
			return true;
		}

		/// <summary>The same curve run from its end to its start.</summary>
		public static GeCurve Reverse(GeCurve c)
		{
			GeArc arc = c as GeArc;
			if (arc != null)
				return new GeArc(arc.Center, -arc.Normal, arc.EndPoint - arc.Center, arc.Radius, 0.0, arc.EndAng - arc.StartAng);
			if (c is GeLineSeg)
				return new GeLineSeg(c.EndPoint, c.StartPoint);
			return c;
		}

		/// <summary>Inserts a segment before segment index.</summary>
		public bool InsertSegment(int index, GeCurve seg, double sw, double ew)
		{
			if (index >= SegmentCount)
				return AddSegment(seg, sw, ew, 1e-10);
			GeVertex start = new GeVertex { Point = seg.StartPoint, StartWidth = sw, EndWidth = ew };
			SetSegmentShape(start, seg);
			Vertices.Insert(index, start);
			return true;
		}

		public void SetSegmentShape(GeVertex v, GeCurve seg)
		{
			v.Curve = null;
			v.Bulge = 0.0;
			GeArc arc = seg as GeArc;
			if (arc != null)
			{
				double sweep = arc.EndAng - arc.StartAng;
				double b = Math.Tan(sweep / 4.0);
				v.Bulge = arc.Normal.DotProduct(Normal) >= 0 ? b : -b;
				if (Math.Abs(Math.Abs(arc.Normal.DotProduct(Normal)) - 1.0) > 1e-9)
					v.Curve = (GeCurve)arc.Copy();
			}
			else if (!(seg is GeLineSeg) && !(seg is GeLine))
				v.Curve = (GeCurve)seg.Copy();
		}

		public override double Lower { get { return 0.0; } }
		public override double Upper { get { return SegmentCount; } }

		private GeCurve SegmentAt(double t, out double local)
		{
			int i = Math.Max(0, Math.Min(SegmentCount - 1, (int)Math.Floor(t)));
			GeCurve seg = Segment(i);
			local = seg.Lower + (seg.Upper - seg.Lower) * (t - i);
			return seg;
		}

		public override Point3d Eval(double t)
		{
			if (SegmentCount == 0)
				return Vertices.Count > 0 ? Vertices[0].Point : Point3d.Origin;
			double local;
			GeCurve seg = SegmentAt(t, out local);
			return seg.Eval(local);
		}

		public override Vector3d Deriv(double t)
		{
			if (SegmentCount == 0)
				return Vector3d.Zero;
			double local;
			GeCurve seg = SegmentAt(t, out local);
			return seg.Deriv(local) * (seg.Upper - seg.Lower);
		}

		public override double ParamOf(Point3d p)
		{
			double best = 0.0, bestD = double.MaxValue;
			for (int i = 0; i < SegmentCount; i++)
			{
				GeCurve seg = Segment(i);
				double t = seg.ParamOf(p);
				double d = seg.Eval(t).DistanceTo(p);
				if (d < bestD)
				{
					bestD = d;
					best = i + (t - seg.Lower) / (seg.Upper - seg.Lower);
				}
			}
			return best;
		}

		public override GeObject Copy()
		{
			GePline c = (GePline)MemberwiseClone();
			c.Vertices = Vertices.ConvertAll(v => v.Clone());
			return c;
		}

		public override void Transform(Matrix3d m)
		{
			bool mirror = m.IsMirroring();
			foreach (GeVertex v in Vertices)
			{
				v.Point = v.Point.TransformBy(m);
				if (v.Curve != null)
					v.Curve.Transform(m);
			}
			// a mirror turns every arc the other way about the moved normal
			Normal = Normal.TransformBy(m).GetNormal();
			if (mirror)
				foreach (GeVertex v in Vertices)
					v.Bulge = -v.Bulge;
		}

		public override GeCurve Offset(double d, Vector3d n, double eqPoint)
		{
			GePline r = new GePline { Normal = Normal, Closed = Closed };
			for (int i = 0; i < SegmentCount; i++)
			{
				GeCurve o = Segment(i).Offset(d, n, eqPoint);
				if (o != null)
					r.AddSegment(o, 0, 0, eqPoint);
			}
			return r;
		}

		public override GeCurve Sub(double t0, double t1)
		{
			GePline r = new GePline { Normal = Normal };
			int i0 = (int)Math.Floor(t0), i1 = Math.Min(SegmentCount - 1, (int)Math.Ceiling(t1) - 1);
			for (int i = Math.Max(0, i0); i <= i1; i++)
			{
				GeCurve seg = Segment(i);
				double a = Math.Max(t0, i) - i, b = Math.Min(t1, i + 1) - i;
				r.AddSegment(seg.Sub(seg.Lower + (seg.Upper - seg.Lower) * a, seg.Lower + (seg.Upper - seg.Lower) * b), 0, 0, 1e-10);
			}
			return r;
		}

		public override double LengthBetween(double t0, double t1)
		{
			double len = 0.0;
			for (int i = 0; i < SegmentCount; i++)
			{
				double a = Math.Max(t0, i), b = Math.Min(t1, i + 1);
				if (b <= a)
					continue;
				GeCurve seg = Segment(i);
				double w = seg.Upper - seg.Lower;
				len += seg.LengthBetween(seg.Lower + w * (a - i), seg.Lower + w * (b - i));
			}
			return len;
		}

		public override List<Point3d> ExtentPoints()
		{
			List<Point3d> pts = new List<Point3d>();
			foreach (GeVertex v in Vertices)
				pts.Add(v.Point);
			for (int i = 0; i < SegmentCount; i++)
				pts.AddRange(Segment(i).ExtentPoints());
			return pts;
		}

		public override bool IsClosed(double eqPoint)
		{
			return Closed || (SegmentCount > 0 && base.IsClosed(eqPoint));
		}

		public override IEnumerable<KeyValuePair<GeCurve, double>> Pieces()
		{
			for (int i = 0; i < SegmentCount; i++)
				yield return new KeyValuePair<GeCurve, double>(Segment(i), i);
		}

		/// <summary>Maps a parameter of piece i (from Pieces) to the polyline's parameter.</summary>
		public double PieceParam(int i, GeCurve piece, double t)
		{
			return i + (t - piece.Lower) / (piece.Upper - piece.Lower);
		}

		/// <summary>True when the point lies inside the closed polyline (in its plane) or on it.</summary>
		public bool Contains(Point3d p, double eqPoint)
		{
			if (DistanceTo(p) <= eqPoint)
				return true;
			// winding angle of the point about the outline, arcs followed in small steps
			Vector3d u = Normal.GetPerpendicularVector(), w = Normal.CrossProduct(u);
			double total = 0.0;
			for (int i = 0; i < SegmentCount; i++)
			{
				GeCurve seg = Segment(i);
				int steps = seg is GeArc ? 32 : 1;
				for (int k = 0; k < steps; k++)
				{
					Vector3d a = seg.Eval(seg.Lower + (seg.Upper - seg.Lower) * k / steps) - p;
					Vector3d b = seg.Eval(seg.Lower + (seg.Upper - seg.Lower) * (k + 1) / steps) - p;
					total += Math.Atan2(a.DotProduct(u) * b.DotProduct(w) - a.DotProduct(w) * b.DotProduct(u), a.DotProduct(u) * b.DotProduct(u) + a.DotProduct(w) * b.DotProduct(w));
				}
			}
			return Math.Abs(total) > Math.PI;
		}
	}

	/// <summary>Plane through Origin with unit Normal and in-plane axes U, V.</summary>
	internal sealed class GePlane : GeObject
	{
		public Point3d Origin;
		public Vector3d Normal, U, V;

		public GePlane(Point3d origin, Vector3d normal)
		{
			Origin = origin;
			Normal = normal.GetNormal();
			U = Normal.GetPerpendicularVector();
			V = Normal.CrossProduct(U);
		}

		public GePlane(Point3d origin, Vector3d u, Vector3d v)
		{
			Origin = origin;
			Normal = u.CrossProduct(v).GetNormal();
			U = u.GetNormal();
			V = Normal.CrossProduct(U);
		}

		public override GeObject Copy() { return new GePlane(Origin, U, V); }

		public override void Transform(Matrix3d m)
		{
			GePlane p = new GePlane(Origin.TransformBy(m), U.TransformBy(m), V.TransformBy(m));
			Origin = p.Origin; Normal = p.Normal; U = p.U; V = p.V;
		}

		public Point3d Project(Point3d p, Vector3d dir)
		{
			double d = dir.DotProduct(Normal);
			if (Math.Abs(d) < 1e-12)
				return p;
			return p - dir * ((p - Origin).DotProduct(Normal) / d);
		}

		public double SignedDistance(Point3d p) { return (p - Origin).DotProduct(Normal); }
	}

	/// <summary>Interval [Lower, Upper]; an unbounded side is infinite.</summary>
	internal sealed class GeInterval : GeObject
	{
		public double Lower = double.NegativeInfinity, Upper = double.PositiveInfinity, Tol = 1e-12;

		public GeInterval() { }

		public GeInterval(double lower, double upper, double tol)
		{
			Lower = Math.Min(lower, upper);
			Upper = Math.Max(lower, upper);
			Tol = tol;
		}

		public bool Contains(double v) { return v >= Lower - Tol && v <= Upper + Tol; }
		public override GeObject Copy() { return new GeInterval(Lower, Upper, Tol); }
		public override void Transform(Matrix3d m) { }
	}

	/// <summary>
	/// Box at BasePoint with edges Dir[0..2]; an orthogonal one keeps its edges along the world axes.
	/// An invalid box has no points yet.
	/// </summary>
	internal sealed class GeBoundBlock : GeObject
	{
		public Point3d BasePoint;
		public Vector3d[] Dir = { Vector3d.Zero, Vector3d.Zero, Vector3d.Zero };
		public bool Orthogonal;
		public bool Valid;

		public override GeObject Copy()
		{
			GeBoundBlock b = (GeBoundBlock)MemberwiseClone();
			b.Dir = (Vector3d[])Dir.Clone();
			return b;
		}

		public IEnumerable<Point3d> Corners()
		{
			for (int i = 0; i < 8; i++)
				yield return BasePoint + ((i & 1) != 0 ? Dir[0] : Vector3d.Zero) + ((i & 2) != 0 ? Dir[1] : Vector3d.Zero) + ((i & 4) != 0 ? Dir[2] : Vector3d.Zero);
		}

		public void Set(Point3d basePoint, Vector3d d1, Vector3d d2, Vector3d d3)
		{
			BasePoint = basePoint;
			Dir = new[] { d1, d2, d3 };
			Valid = true;
			Orthogonal = d1.CrossProduct(Vector3d.XAxis).IsZeroLength() && d2.CrossProduct(Vector3d.YAxis).IsZeroLength() && d3.CrossProduct(Vector3d.ZAxis).IsZeroLength();
		}

		private void SetOrtho(Point3d min, Point3d max)
		{
			BasePoint = min;
			Dir = new[] { new Vector3d(max.X - min.X, 0, 0), new Vector3d(0, max.Y - min.Y, 0), new Vector3d(0, 0, max.Z - min.Z) };
			Valid = true;
		}

		/// <summary>Coordinates of p along the edges (0..1 inside), the edges taken as a basis.</summary>
		private double[] Local(Point3d p)
		{
			Matrix3d cs = Matrix3d.SetCoordinateSystem(BasePoint, Safe(0), Safe(1), Safe(2));
			Point3d l = p.TransformBy(cs.Inverse());
			return new[] { Dir[0].IsZeroLength() ? 0 : l.X, Dir[1].IsZeroLength() ? 0 : l.Y, Dir[2].IsZeroLength() ? 0 : l.Z };
		}

		/// <summary>An edge, or a unit stand-in for a flat one that keeps the basis whole.</summary>
		private Vector3d Safe(int i)
		{
			if (!Dir[i].IsZeroLength())
				return Dir[i];
			Vector3d a = Dir[(i + 1) % 3], b = Dir[(i + 2) % 3];
			Vector3d n = a.CrossProduct(b);
			if (!n.IsZeroLength())
				return n.GetNormal();
			return new[] { Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis }[i];
		}

		public void ExtendTo(Point3d p)
		{
			if (!Valid)
			{
				BasePoint = p;
				Dir = new[] { Vector3d.Zero, Vector3d.Zero, Vector3d.Zero };
				Valid = true;
				return;
			}
			if (Orthogonal || (Dir[0].IsZeroLength() && Dir[1].IsZeroLength() && Dir[2].IsZeroLength()))
			{
				Point3d min = Min(), max = Max();
				SetOrtho(new Point3d(Math.Min(min.X, p.X), Math.Min(min.Y, p.Y), Math.Min(min.Z, p.Z)),
					new Point3d(Math.Max(max.X, p.X), Math.Max(max.Y, p.Y), Math.Max(max.Z, p.Z)));
				return;
			}
			double[] l = Local(p);
			Vector3d[] unit = { Safe(0), Safe(1), Safe(2) };
			for (int i = 0; i < 3; i++)
			{
				if (l[i] < 0)
				{
					BasePoint = BasePoint + unit[i] * l[i];
					Dir[i] = unit[i] * ((Dir[i].IsZeroLength() ? 0 : 1) - l[i]);
				}
				else if (l[i] > (Dir[i].IsZeroLength() ? 0 : 1))
					Dir[i] = unit[i] * l[i];
			}
		}

		public Point3d Min()
		{
			double[] lo = { double.MaxValue, double.MaxValue, double.MaxValue };
			foreach (Point3d c in Corners())
			{
				lo[0] = Math.Min(lo[0], c.X); lo[1] = Math.Min(lo[1], c.Y); lo[2] = Math.Min(lo[2], c.Z);
			}
			return new Point3d(lo);
		}

		public Point3d Max()
		{
			double[] hi = { double.MinValue, double.MinValue, double.MinValue };
			foreach (Point3d c in Corners())
			{
				hi[0] = Math.Max(hi[0], c.X); hi[1] = Math.Max(hi[1], c.Y); hi[2] = Math.Max(hi[2], c.Z);
			}
			return new Point3d(hi);
		}

		public void MakeOrthogonal()
		{
			if (Valid)
				SetOrtho(Min(), Max());
			Orthogonal = true;
		}

		public bool Contains(Point3d p, double tol)
		{
			if (!Valid)
				return false;
			double[] l = Local(p);
			for (int i = 0; i < 3; i++)
			{
				double len = Dir[i].Length;
				double reach = Dir[i].IsZeroLength() ? 0 : 1;
				double slack = len > 0 ? tol / len : tol;
				if (l[i] < -slack || l[i] > reach + slack)
					return false;
			}
			return true;
		}

		public double DistanceTo(Point3d p)
		{
			double[] l = Local(p);
			Point3d q = BasePoint;
			for (int i = 0; i < 3; i++)
				q = q + Dir[i] * Math.Max(0.0, Math.Min(Dir[i].IsZeroLength() ? 0 : 1, l[i]));
			return q.DistanceTo(p);
		}

		public void Swell(double d)
		{
			Vector3d[] unit = { Safe(0).GetNormal(), Safe(1).GetNormal(), Safe(2).GetNormal() };
			for (int i = 0; i < 3; i++)
			{
				BasePoint = BasePoint - unit[i] * d;
				Dir[i] = unit[i] * (Dir[i].Length + 2 * d);
			}
		}

		/// <summary>Scales the box about its centre.</summary>
		public void Scale(double f)
		{
			Point3d center = BasePoint + (Dir[0] + Dir[1] + Dir[2]) / 2.0;
			for (int i = 0; i < 3; i++)
				Dir[i] = Dir[i] * f;
			BasePoint = center - (Dir[0] + Dir[1] + Dir[2]) / 2.0;
		}

		public override void Transform(Matrix3d m)
		{
			if (!Valid)
				return;
			if (Orthogonal)
			{
				List<Point3d> pts = new List<Point3d>(Corners());
				Valid = false;
				foreach (Point3d p in pts)
					ExtendTo(p.TransformBy(m));
				return;
			}
			BasePoint = BasePoint.TransformBy(m);
			for (int i = 0; i < 3; i++)
				Dir[i] = Dir[i].TransformBy(m);
		}

		public bool IsEqualTo(GeBoundBlock b, double tol)
		{
			if (Valid != b.Valid)
				return false;
			if (!Valid)
				return true;
			Tolerance t = new Tolerance(tol, tol);
			return BasePoint.IsEqualTo(b.BasePoint, t) && Dir[0].IsEqualTo(b.Dir[0], t) && Dir[1].IsEqualTo(b.Dir[1], t) && Dir[2].IsEqualTo(b.Dir[2], t);
		}
	}

	/// <summary>Intersections and distances of curves made of lines and circular arcs.</summary>
	internal static class GeIntersect
	{
		/// <summary>One intersection: the parameters on both curves and the point.</summary>
		internal struct Hit
		{
			public double T1, T2;
			public Point3d Point;
		}

		/// <summary>The intersections of two curves in the plane of normal, points closer than eqPoint merged.</summary>
		public static List<Hit> Curves(GeCurve c1, GeCurve c2, Vector3d normal, double eqPoint)
		{
			List<Hit> hits = new List<Hit>();
			GePline pl1 = c1 as GePline, pl2 = c2 as GePline;
			int i1 = 0;
			foreach (KeyValuePair<GeCurve, double> a in c1.Pieces())
			{
				int i2 = 0;
				foreach (KeyValuePair<GeCurve, double> b in c2.Pieces())
				{
					foreach (Hit h in Simple(a.Key, b.Key, normal, eqPoint))
					{
						Hit r = h;
						if (pl1 != null)
							r.T1 = pl1.PieceParam(i1, a.Key, h.T1);
						if (pl2 != null)
							r.T2 = pl2.PieceParam(i2, b.Key, h.T2);
						if (!hits.Exists(x => x.Point.DistanceTo(r.Point) <= eqPoint))
							hits.Add(r);
					}
					i2++;
				}
				i1++;
			}
			return hits;
		}

		private static List<Hit> Simple(GeCurve a, GeCurve b, Vector3d normal, double eqPoint)
		{
			List<Point3d> cands = new List<Point3d>();
			GeArc arcA = a as GeArc, arcB = b as GeArc;
			if (arcA == null && arcB == null)
				cands.AddRange(LineLine(a, b, eqPoint));
			else if (arcA != null && arcB != null)
				cands.AddRange(CircleCircle(arcA, arcB, eqPoint));
			else
				cands.AddRange(LineCircle(arcA == null ? a : b, arcA ?? arcB, eqPoint));
			// the ends of one curve that touch the other (tangent and overlapping cases); a closed
			// curve such as a full circle has no ends
			if (a.Bounded && !a.IsClosed(eqPoint))
				foreach (Point3d p in new[] { a.StartPoint, a.EndPoint })
					if (b.DistanceTo(p) <= eqPoint)
						cands.Add(p);
			if (b.Bounded && !b.IsClosed(eqPoint))
				foreach (Point3d p in new[] { b.StartPoint, b.EndPoint })
					if (a.DistanceTo(p) <= eqPoint)
						cands.Add(p);
			List<Hit> hits = new List<Hit>();
			foreach (Point3d p in cands)
			{
				if (a.DistanceTo(p) > eqPoint || b.DistanceTo(p) > eqPoint)
					continue;
				if (hits.Exists(h => h.Point.DistanceTo(p) <= eqPoint))
					continue;
				hits.Add(new Hit { T1 = a.ParamOf(p), T2 = b.ParamOf(p), Point = p });
			}
			return hits;
		}

		private static void LineOf(GeCurve c, out Point3d origin, out Vector3d dir)
		{
			GeLine l = c as GeLine;
			if (l != null)
			{
				origin = l.Origin;
				dir = l.Dir;
				return;
			}
			origin = c.StartPoint;
			dir = (c.EndPoint - c.StartPoint).GetNormal();
		}

		private static IEnumerable<Point3d> LineLine(GeCurve a, GeCurve b, double eqPoint)
		{
			Point3d p1, p2;
			Vector3d d1, d2;
			LineOf(a, out p1, out d1);
			LineOf(b, out p2, out d2);
			Vector3d n = d1.CrossProduct(d2);
			double nn = n.LengthSqrd;
			if (nn < 1e-24)
				yield break;
			// closest points of the two lines
			Vector3d w = p2 - p1;
			double t1 = w.CrossProduct(d2).DotProduct(n) / nn;
			double t2 = w.CrossProduct(d1).DotProduct(n) / nn;
			Point3d q1 = p1 + d1 * t1, q2 = p2 + d2 * t2;
			if (q1.DistanceTo(q2) <= eqPoint)
				yield return q1 + (q2 - q1) / 2.0;
		}

		private static IEnumerable<Point3d> LineCircle(GeCurve line, GeArc arc, double eqPoint)
		{
			Point3d p;
			Vector3d d;
			LineOf(line, out p, out d);
			// the line meets the arc's plane along itself (in-plane case)
			Vector3d w = p - arc.Center;
			double b = w.DotProduct(d), c = w.LengthSqrd - arc.Radius * arc.Radius;
			double disc = b * b - c;
			if (disc < 0)
			{
				// nearly tangent: the foot point
				Point3d foot = p - d * b;
				if (Math.Abs(foot.DistanceTo(arc.Center) - arc.Radius) <= eqPoint)
					yield return foot;
				yield break;
			}
			double s = Math.Sqrt(disc);
			yield return p + d * (-b - s);
			if (s > 0)
				yield return p + d * (-b + s);
		}

		private static IEnumerable<Point3d> CircleCircle(GeArc a, GeArc b, double eqPoint)
		{
			Vector3d cc = b.Center - a.Center;
			double d = cc.Length;
			if (d <= eqPoint)
				yield break;
			double x = (d * d + a.Radius * a.Radius - b.Radius * b.Radius) / (2 * d);
			double h2 = a.Radius * a.Radius - x * x;
			Vector3d ex = cc / d;
			Point3d mid = a.Center + ex * x;
			if (h2 < 0)
			{
				if (Math.Abs(d - (a.Radius + b.Radius)) <= eqPoint || Math.Abs(d - Math.Abs(a.Radius - b.Radius)) <= eqPoint)
					yield return mid;
				yield break;
			}
			Vector3d ey = a.Normal.CrossProduct(ex).GetNormal();
			double h = Math.Sqrt(h2);
			yield return mid + ey * h;
			if (h > 0)
				yield return mid - ey * h;
		}

		/// <summary>The least distance between two curves.</summary>
		public static double Distance(GeCurve c1, GeCurve c2, Vector3d normal, double eqPoint)
		{
			double best = double.MaxValue;
			foreach (KeyValuePair<GeCurve, double> a in c1.Pieces())
				foreach (KeyValuePair<GeCurve, double> b in c2.Pieces())
					best = Math.Min(best, SimpleDistance(a.Key, b.Key, normal, eqPoint));
			return best;
		}

		private static double SimpleDistance(GeCurve a, GeCurve b, Vector3d normal, double eqPoint)
		{
			if (Simple(a, b, normal, eqPoint).Count > 0)
				return 0.0;
			List<double> d = new List<double>();
			if (a.Bounded)
			{
				d.Add(b.DistanceTo(a.StartPoint));
				d.Add(b.DistanceTo(a.EndPoint));
			}
			if (b.Bounded)
			{
				d.Add(a.DistanceTo(b.StartPoint));
				d.Add(a.DistanceTo(b.EndPoint));
			}
			// the closest approach inside both curves: from a circle's centre line to the other curve
			GeArc arcA = a as GeArc, arcB = b as GeArc;
			if (arcA != null)
				d.Add(ArcTo(arcA, b));
			if (arcB != null)
				d.Add(ArcTo(arcB, a));
			return d.Count == 0 ? 0.0 : Math.Min(double.MaxValue, MinOf(d));
		}

		private static double ArcTo(GeArc arc, GeCurve other)
		{
			Point3d q = other.ClosestPoint(arc.Center);
			Vector3d v = q - arc.Center;
			if (v.IsZeroLength())
				return double.MaxValue;
			Point3d onCircle = arc.Center + v.GetNormal() * arc.Radius;
			if (arc.AngleOf(onCircle) > arc.EndAng)
				return double.MaxValue;
			return other.DistanceTo(onCircle);
		}

		private static double MinOf(List<double> d)
		{
			double m = double.MaxValue;
			foreach (double x in d)
				m = Math.Min(m, x);
			return m;
		}
	}
	/// <summary>A point entity: a free position or a point on a curve.</summary>
	internal abstract class GePointEnt : GeObject
	{
		public abstract Point3d Point { get; }
	}

	internal sealed class GePosition : GePointEnt
	{
		public Point3d P;

		public GePosition(Point3d p) { P = p; }
		public override Point3d Point { get { return P; } }
		public override GeObject Copy() { return new GePosition(P); }
		public override void Transform(Matrix3d m) { P = P.TransformBy(m); }
	}

	/// <summary>The point of Curve at Param.</summary>
	internal sealed class GePointOnCurve : GePointEnt
	{
		public GeCurve Curve;
		public double Param;

		public GePointOnCurve(GeCurve curve, double param)
		{
			Curve = curve;
			Param = param;
		}

		public override Point3d Point { get { return Curve.Eval(Param); } }
		public override GeObject Copy() { return new GePointOnCurve(Curve, Param); }
		public override void Transform(Matrix3d m) { Curve.Transform(m); }
	}

	/// <summary>The intersections of two curves.</summary>
	internal sealed class GeCurveCurveInt : GeObject
	{
		public GeCurve Curve1, Curve2;
		public List<GeIntersect.Hit> Hits;

		public GeCurveCurveInt(GeCurve c1, GeCurve c2, Vector3d normal, double eqPoint)
		{
			Curve1 = c1;
			Curve2 = c2;
			Hits = GeIntersect.Curves(c1, c2, normal, eqPoint);
		}

		public override GeObject Copy() { return (GeObject)MemberwiseClone(); }
		public override void Transform(Matrix3d m) { }
	}

	/// <summary>Geometric equality of kernel objects.</summary>
	internal static class GeCompare
	{
		public static bool Equal(GeObject a, GeObject b, Tolerance tol)
		{
			if (a == null || b == null)
				return a == b;
			if (a.GetType() != b.GetType())
				return false;
			GeCurve ca = a as GeCurve;
			if (ca != null)
			{
				GeCurve cb = (GeCurve)b;
				if (ca.Bounded != cb.Bounded)
					return false;
				if (!ca.Bounded)
				{
					GeLine la = (GeLine)ca, lb = (GeLine)cb;
					return la.Dir.IsParallelTo(lb.Dir, tol) && lb.DistanceTo(la.Origin) <= tol.EqualPoint;
				}
				// same ends and the same points between them
				for (int i = 0; i <= 8; i++)
				{
					Point3d p = ca.Eval(ca.Lower + (ca.Upper - ca.Lower) * i / 8);
					Point3d q = cb.Eval(cb.Lower + (cb.Upper - cb.Lower) * i / 8);
					if (!p.IsEqualTo(q, tol))
						return false;
				}
				return true;
			}
			GePointEnt pa = a as GePointEnt;
			if (pa != null)
				return pa.Point.IsEqualTo(((GePointEnt)b).Point, tol);
			GePlane qa = a as GePlane;
			if (qa != null)
			{
				GePlane qb = (GePlane)b;
				return qa.Normal.IsParallelTo(qb.Normal, tol) && Math.Abs(qa.SignedDistance(qb.Origin)) <= tol.EqualPoint;
			}
			return ReferenceEquals(a, b);
		}
	}

	/// <summary>
	/// The text form of a polyline (Polyline3d.SerializeToString): closed flag, normal, then per
	/// vertex its point, bulge and widths, all in invariant round-trip numbers.
	/// </summary>
	internal static class GePlineText
	{
		private static string D(double d) { return d.ToString("R", System.Globalization.CultureInfo.InvariantCulture); }
		private static double P(string s) { return double.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

		public static string Write(GePline pl)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(pl.Closed ? "1" : "0").Append(';').Append(D(pl.Normal.X)).Append(',').Append(D(pl.Normal.Y)).Append(',').Append(D(pl.Normal.Z));
			foreach (GeVertex v in pl.Vertices)
				sb.Append(';').Append(D(v.Point.X)).Append(',').Append(D(v.Point.Y)).Append(',').Append(D(v.Point.Z)).Append(',')
					.Append(D(v.Bulge)).Append(',').Append(D(v.StartWidth)).Append(',').Append(D(v.EndWidth));
			return sb.ToString();
		}

		public static GePline Parse(string text)
		{
			string[] parts = text.Split(';');
			string[] n = parts[1].Split(',');
			GePline pl = new GePline { Closed = parts[0] == "1", Normal = new Vector3d(P(n[0]), P(n[1]), P(n[2])) };
			for (int i = 2; i < parts.Length; i++)
			{
				string[] f = parts[i].Split(',');
				pl.Vertices.Add(new GeVertex { Point = new Point3d(P(f[0]), P(f[1]), P(f[2])), Bulge = P(f[3]), StartWidth = P(f[4]), EndWidth = P(f[5]) });
			}
			return pl;
		}
	}
}
