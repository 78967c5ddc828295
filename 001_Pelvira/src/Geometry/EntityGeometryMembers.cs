using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;

namespace Pelvira.Geometry
{
    /// <summary>
    /// The members of EntityGeometry that its callers use and that no copy holds: colour, line
    /// weight and transparency (extended properties like GSMarker), the distance to a point and
    /// the serialization forms (the stream form of the geometry in a byte array).
    /// </summary>
    public partial class EntityGeometry
    {
        protected unsafe EntityGeometry(SerializationInfo info, StreamingContext context)
            : this()
        {
            McStream stream = McStream.FromByteArray((byte[])info.GetValue("Geom", typeof(byte[])));
            read(stream);
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            McStream stream = new McStream();
            write(stream);
            info.AddValue("Geom", stream.ToByteArray());
        }

        public virtual hresult OnMcSerialization(McSerializationInfo info)
        {
            if (null == info)
                return hresult.e_InvalidArg;
            McStream stream = new McStream();
            hresult hr = write(stream);
            if (hr != hresult.s_Ok)
                return hr;
            info.AddVersion();
            info.Add("Geom", stream.ToByteArray());
            return hresult.s_Ok;
        }

        public virtual hresult OnMcDeserialization(McSerializationInfo info)
        {
            byte[] data;
            if (null == info || !info.GetValue("Geom", out data))
                return hresult.e_InvalidArg;
            return read(McStream.FromByteArray(data));
        }

        public unsafe Color Color
        {
            get
            {
                Color result = Color.FromArgb(Kernel.GetInteger(this.m_pUmObj, EMcGeomExtendedProperties.kColor));
                GC.KeepAlive(this);
                return result;
            }

            set
            {
                Kernel.SetInteger(this.m_pUmObj, EMcGeomExtendedProperties.kColor, value.ToArgb());
                GC.KeepAlive(this);
            }
        }

        /// <summary>The line weight (-1 and the other negative values name the host's special weights).</summary>
        public unsafe int Weight
        {
            get
            {
                int result = Kernel.GetInteger(this.m_pUmObj, EMcGeomExtendedProperties.kLineWeight);
                GC.KeepAlive(this);
                return result;
            }

            set
            {
                Kernel.SetInteger(this.m_pUmObj, EMcGeomExtendedProperties.kLineWeight, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>The transparency, from 0 (opaque) to 1.</summary>
        public unsafe double Transparency
        {
            get
            {
                double result = Kernel.GetDouble(this.m_pUmObj, EMcGeomExtendedProperties.kTransparency);
                GC.KeepAlive(this);
                return result;
            }

            set
            {
                Kernel.SetDouble(this.m_pUmObj, EMcGeomExtendedProperties.kTransparency, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The distance from a point to the point, curve or plane held (other shapes are at no
        /// measurable distance: double.MaxValue). No file tells what the flag asks beyond the
        /// one-argument form, which passes false; both give the distance in space.
        /// </summary>
        public unsafe double DistanceTo(Point3d pnt, bool flag)
        {
            double result = Kernel.DistanceTo(this.m_pUmObj, pnt);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>A curve (a segment, an arc, a polyline ...) where an entity geometry is wanted: a geometry holding a copy.</summary>
        public static implicit operator EntityGeometry(Curve3d curve)
        {
            return (object)curve == null ? null : new EntityGeometry(curve);
        }

        public static implicit operator EntityGeometry(Hatch hatch)
        {
            return (object)hatch == null ? null : new EntityGeometry(hatch);
        }

        /// <summary>The segment held (a view, like AsCurve), or null.</summary>
        public LineSeg3d LineSeg
        {
            get { return AsCurve() as LineSeg3d; }
        }

        public CircArc3d CircArc
        {
            get { return AsCurve() as CircArc3d; }
        }

        public Polyline3d Polyline
        {
            get { return AsCurve() as Polyline3d; }
        }

        public EllipArc3d EllipArc
        {
            get { return AsCurve() as EllipArc3d; }
        }

        /// <summary>The arrow held: the kernel's entity geometry holds no arrows (its type is never kArrow), so none.</summary>
        public Arrow ArrowGeom
        {
            get { return null; }
        }

        /// <summary>The direction of the geometry: a curve's tangent at its start (unit), else the X axis.</summary>
        public Vector3d GetDirection()
        {
            Curve3d curve = AsCurve();
            if ((object)curve == null)
                return Vector3d.XAxis;
            Vector3d dir = curve.Crv.Deriv(curve.Crv.Lower);
            return dir.IsZeroLength() ? Vector3d.XAxis : dir.GetNormal();
        }

        /// <summary>Adds the points where the curves of both geometries cross (in the plane of the first) to points; false when they do not.</summary>
        public bool IntersectBy(EntityGeometry other, ref List<Point3d> points, Tolerance tol)
        {
            Curve3d c1 = AsCurve(), c2 = (object)other == null ? null : other.AsCurve();
            if ((object)c1 == null || (object)c2 == null)
                return false;
            Plane3d plane;
            Vector3d normal = c1.IsPlanar(out plane, tol) && (object)plane != null ? plane.Normal : Vector3d.ZAxis;
            List<Engine.GeIntersect.Hit> hits = Engine.GeIntersect.Curves(c1.Crv, c2.Crv, normal, tol.EqualPoint);
            if (points == null)
                points = new List<Point3d>();
            foreach (Engine.GeIntersect.Hit hit in hits)
                points.Add(hit.Point);
            return hits.Count > 0;
        }

        public NurbCurve3d Nurb
        {
            get { return AsCurve() as NurbCurve3d; }
        }

        /// <summary>The point held (its box is the point alone), or Point3d.Unknown.</summary>
        public Point3d Point
        {
            get { return GeometryType == EntityGeomType.kPoint ? BndBlock.BasePoint : Point3d.Unknown; }
        }

        /// <summary>The plane held (a view: changes to it change this geometry), or null.</summary>
        public unsafe Plane3d Plane
        {
            get
            {
                McGePlane* plane = Kernel.AsPlane(this.m_pUmObj);
                if (plane == null)
                    return null;
                Plane3d view = new Plane3d(plane, GeEntityDelFlag.kOwnIt);
                view.SetSourceGeomOwner(this);
                GC.KeepAlive(this);
                return view;
            }
        }

        /// <summary>
        /// The box of the geometry held: of its point, curve, hatch contours, mesh vertices or text;
        /// an empty box for the other shapes.
        /// </summary>
        public unsafe BoundBlock BndBlock
        {
            get
            {
                BoundBlock result = Kernel.Bounds(this.m_pUmObj);
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>The box of the geometry held along the world axes.</summary>
        public BoundBlock OrthoBndBlock
        {
            get
            {
                BoundBlock box = BndBlock;
                if (!box.IsValid)
                    return box;
                BoundBlock ortho = new BoundBlock(box.BasePoint, box.BasePoint);
                for (int i = 1; i < 8; i++)
                    ortho.ExtendTo(box.BasePoint + ((i & 1) != 0 ? box.Direction1 : new Vector3d()) + ((i & 2) != 0 ? box.Direction2 : new Vector3d()) + ((i & 4) != 0 ? box.Direction3 : new Vector3d()));
                return ortho;
            }
        }

        /// <summary>The point of the point, curve or plane held nearest to pnt; Point3d.Unknown for other shapes.</summary>
        public unsafe Point3d GetClosestPointTo(Point3d pnt, Tolerance tol)
        {
            Point3d result = Kernel.ClosestPointTo(this.m_pUmObj, pnt, tol);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>The parameter of a point on the curve held; false when none is held or the point is off it.</summary>
        public bool GetParamAtPoint(Point3d pnt, out double param)
        {
            param = 0.0;
            Curve3d curve = AsCurve();
            if ((object)curve == null || !curve.IsOn(pnt))
                return false;
            param = curve.ParamOf(pnt);
            return true;
        }

        /// <summary>The point of the curve held at a parameter; false when none is held or the parameter is outside it.</summary>
        public bool GetPointAtParam(double param, ref Point3d pnt)
        {
            Curve3d curve = AsCurve();
            if ((object)curve == null || !curve.GetInterval().Contains(param))
                return false;
            pnt = curve.EvalPoint(param);
            return true;
        }
    }
}
