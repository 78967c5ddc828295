using Pelvira.Geometry;
using LorreVan.Internal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace LorreVan
{
	/// <summary>
	/// Represents b-rep contour with outer polyline (3d simple polyclosed curve) 
	/// and zero or more inner polylines (3d simple polyclosed curve)
	/// </summary>
	public class Contour
	{
		/// <summary>
		/// Curve that represents outer contour. May be null in case of an error.
		/// </summary>
		public Polyline3d Outer { get; set; }

		/// <summary>
		/// Curves that represent inner contours.
		/// </summary>
		public Collection<Polyline3d> Inner { get; private set; }

		/// <summary>
		/// Returns center point of curve
		/// </summary>
		public Point3d GetCenterPoint()
		{
			if (Outer != null)
				return Outer.GetCenterPoint();
			else
				throw new InvalidOperationException("Cannot get center point of contour, because external contour is not initialized.");
		}


        [Obsolete("This constructor may lead to instances with uninitialized outer contour. Use constructor Contour(Polyline3d outer, Collection<Polyline3d inner) instead.", false)]
		public Contour()
        {
            Inner = new Collection<Polyline3d>();
        }


        /// <summary>
        /// Initializes new instance of the contour
        /// </summary>
		public Contour(Polyline3d outerPolyline, IEnumerable<Polyline3d> innerPolylines = null)
		{
			this.Outer = outerPolyline;
			Inner = new Collection<Polyline3d>();
			if (innerPolylines != null)
				foreach (var i in innerPolylines)
					Inner.Add(i);
		}

		public Contour TransformBy(Matrix3d transformationMatrix)
		{
			var res = new Contour();
			if (this.Outer != null)
			{
				res.Outer = (Polyline3d)((Curve3d)this.Outer.Clone()).TransformBy(transformationMatrix);
			}
			foreach (var c in this.Inner)
			{
				if (c != null)
				{
					res.Inner.Add((Polyline3d)((Curve3d)c.Clone()).TransformBy(transformationMatrix));
				}
			}
			return res;
		}

		/// <summary>
		/// Translate current contour by a vector
		/// </summary>
		/// <param name="v"></param>
		public Contour TranslateBy(Vector3d v)
		{
			var res = new Contour();
			if (this.Outer != null)
			{
				res.Outer = (Polyline3d)((Curve3d)this.Outer.Clone()).TranslateBy(v);
			}
			foreach (var c in this.Inner)
			{
				if (c != null)
				{
					res.Inner.Add((Polyline3d)((Curve3d)c.Clone()).TranslateBy(v));
				}
			}
			return res;
		}

		/// <summary>
		/// Transforms current contour to Wcs by applying specififed location.
		/// </summary>
		public Contour TransformBy(Location location)
		{
			var res = new Contour();
			if (this.Outer != null)
			{
				// The origin is subtracted before applying Lcs. Swapping the two steps would
				// transform the origin offset along with the geometry.
				var tmpOuter = (Polyline3d)((Curve3d)this.Outer.Clone()).TranslateBy(location.Origin.GetAsVector().Negate());
				tmpOuter = (Polyline3d)tmpOuter.TransformBy(location.Lcs);
				res.Outer = tmpOuter;
			}
			foreach (var c in this.Inner)
			{
				if (c != null)
				{
					var tmpInner = (Polyline3d)((Curve3d)c.Clone()).TranslateBy(location.Origin.GetAsVector().Negate());
					tmpInner = (Polyline3d)tmpInner.TransformBy(location.Lcs);
					res.Inner.Add(tmpInner);
				}
			}
			return res;
		}


		/// <summary>
		/// Returns projection of the contour on a plane in a specified direction.
		/// </summary>
		public Contour Project(Plane3d projectionPlane, Vector3d projectionDirection, Tolerance tolerance)
		{
			var res = new Contour();
			if (this.Outer != null)
			{
				var tmp = Outer.Project(projectionPlane, projectionDirection, tolerance) as Curve3d;
				// If the projection is not a curve (for example it degenerates to a point), Outer
				// becomes null instead of throwing an exception.
				res.Outer = tmp == null ? null : new Polyline3d(tmp);
			}
			foreach (var contour in Inner)
			{
				var tmp = contour.Project(projectionPlane, projectionDirection, tolerance) as Curve3d;
				// Inner slots are kept even when a projection fails. Their count and order match
				// the source, with null in place of any failed hole.
				res.Inner.Add(tmp == null ? null : new Polyline3d(tmp));
			}
			return res;
		}

		/// <summary>
		/// Returns contour's area. This value can be wrong for non planar, self-intersecting or incorrectly built contours. It also isn't precise (~1e-10)
		/// </summary>
		public double Area
		{
			get
			{
				// Throws when Outer is null. Each hole's area is subtracted as an unsigned value,
				// so an outer area of 10 with holes of 2 and 3 gives 5.
				var area = Outer.GetArea();
				foreach (var contour in Inner)
					area -= contour.GetArea();
				return area;
			}
		}

		public BoundBlock BoundingBox
		{
			get
			{
				return Outer.OrthoBoundBlock();
			}
		}

		public bool IsPlanar(out Plane3d contourPlane)
		{
			contourPlane = null;
			Plane3d outerPlane;
			if (!Outer.IsPlanar(out outerPlane))
				return false;

			Plane3d innerConturPlane;
			foreach (var contour in Inner)
			{
				// The result is true only if every hole lies in the outer curve's plane. An empty
				// Inner passes once Outer is planar.
				if (!contour.IsPlanar(out innerConturPlane) || !innerConturPlane.IsCoplanarTo(outerPlane))
					return false;
			}
			contourPlane = outerPlane;
			return true;
		}

		public Contour MergeWith(Contour contour, Tolerance tol)
		{
			// A null argument yields a copy, so callers always get an instance they own.
			if (contour == null)
				return Clone();
			// Only the outer curves are merged. The holes of both contours are appended unchanged
			// and are not clipped against each other.
			var res = this.Outer.MergeWith(contour.Outer, tol);
			if (res == null)
				return null;
			foreach (var inner in Inner)
				res.Inner.Add(inner);
			foreach (var inner in contour.Inner)
				res.Inner.Add(inner);
			return res;
		}

		internal Contour Clone()
		{
			var oc = (Outer == null ? null : (Polyline3d)this.Outer.Clone());
			var ic = new List<Polyline3d>();
			foreach (var ci in Inner)
			{
                ic.Add(ci == null ? null : (Polyline3d) ci.Clone());
			}
			return new Contour(oc, ic);
		}


		internal Contour Make2D()
		{
			Contour res = new Contour();
			// The default Plane3d is the projection target. Curves that collapse to zero length
			// are discarded.
			var plane = new Plane3d();

			var tmpOuter = Outer == null ? null : Outer.OrthoProject(plane, Tolerance.Global) as Curve3d;
			if (tmpOuter != null)
			{
				var tmp = new Polyline3d(tmpOuter);
				if (tmp.Length > 0)
				{
					res.Outer = tmp;
				}
			}

			foreach (var c in Inner)
			{
				tmpOuter = c == null ? null : c.OrthoProject(plane, Tolerance.Global) as Curve3d;
				if (tmpOuter != null)
				{
					var tmp = new Polyline3d(tmpOuter);
					if (tmp.Length > 0)
					{
						res.Inner.Add(tmp);
					}
				}
			}

			if (res.Outer != null)
			{
				// Arc orientation is normalized only after projection, because the projection can
				// flip an arc's normal.
				foreach (var i in res.Outer.Segments)
				{
					MakeArcNormalZPositive(i);
				}
			}

			foreach (var c in res.Inner)
			{
				if (c != null)
					foreach (var i in c.Segments)
					{
						MakeArcNormalZPositive(i);
					}
			}
			return res;
		}

		/// <summary>
		/// Converts proxy reversing orientation of arc, because Xml serializer DataContracts are not able to distinguish arcs with different orientation.
		/// </summary>
		/// <param name="curve"></param>
		private void MakeArcNormalZPositive(Curve3d curve)
		{
			// Reversing the parameter makes the normal point to +Z without changing the arc's
			// shape, so two arcs that look the same serialize the same way.
			var arc = curve as CircArc3d;
			if (arc != null)
				if (arc.Normal.Z < 0)
					if (arc.Normal.Z < 0)
					{
						arc.ReverseParam();
						return;
					}

			var elArc = curve as EllipArc3d;
			if (elArc != null)
				if (elArc.Normal.Z < 0)
					if (elArc.Normal.Z < 0)
					{
						elArc.ReverseParam();
						return;
					}
		}

		public List<Polyline3d> GetAllCurves()
		{
			// Throws when Outer or any inner curve is null. Each curve is cloned, so callers can
			// modify them freely.
			var toRet = new List<Polyline3d> { (Polyline3d)this.Outer.Clone() };
			toRet.AddRange(Inner.Select(i => (Polyline3d)i.Clone()));
			return toRet;
		}

		public bool IsEqualTo(Contour c)
		{
			if (c == null)
				return false;
			// Comparison works on clones because AreEqual calls Optimize, which modifies the
			// curves it is given.
			var m = Clone();
			var o = c.Clone();
			if (!AreEqual(m.Outer, o.Outer))
				return false;
			if (m.Inner.Count != o.Inner.Count)
				return false;
			// Inner curves are compared by position, so the same holes listed in a different order
			// are not equal.
			for (int i = 0; i < Inner.Count; i++)
			{
				if (!AreEqual(m.Inner[i], o.Inner[i]))
					return false;
			}
			return true;
		}

		private static bool AreEqual(Polyline3d p1, Polyline3d p2)
		{
			if (p1 == null && p2 == null)
				return true;
			if (p1 != null && p2 == null)
				return false;
			if (p1 == null && p2 != null)
				return false;
			// Optimize runs before comparing, so polylines that differ only in how their segments
			// are split can still compare as equal.
			p1.Optimize(false);
			p2.Optimize(false);
			return p1.IsEqualTo(p2);
		}
	}
}
