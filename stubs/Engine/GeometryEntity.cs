// Stand-in for the native entity geometry of the geometric kernel (Kernel, McsEntityGeometry)
// behind EntityGeometry: a native block that holds the handle of its kernel object, which keeps
// the geometry (a point, or a wrapper owning its own native copy of a curve, plane, solid, mesh,
// text, hatch, repeated shape or geometry reference), its type and its properties (visibility,
// line type, GS marker, cut mode, line type scale and name, layer, colour, weight, transparency)
// and the id of the face or edge of a solid that it is the geometry of.
// The block is real memory, so an entity geometry embedded in another native object (the path of
// a RepeatedShape) is one too. Compiled into the core, where the native code was.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.Engine;
using Pelvira.Geometry;

/// <summary>Native entity geometry: the handle of its kernel GeEntityGeom.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct McsEntityGeometry
{
	public IntPtr Obj;
}

/// <summary>The native kinds of entity geometry, numbered as EntityGeomType.</summary>
internal enum EntityGeometryTypeEnum
{
}

/// <summary>The extended properties of a native entity geometry.</summary>
internal enum EMcGeomExtendedProperties
{
	kGSMarker,
	kCutMode,
	kLineTypeScale,
	kLineTypeName,
	kLayerName,
	kColor,
	kLineWeight,
	kTransparency,
}

/// <summary>The native property set of MatchPropEnum (same values).</summary>
internal enum McMatchPropEnum : uint
{
}

namespace Pelvira.Engine
{
	/// <summary>An entity geometry of the kernel: its type, its shape and its properties.</summary>
	internal sealed class GeEntityGeom
	{
		public EntityGeomType Type;
		/// <summary>A Point3d, or a wrapper (GeEntity3d) that owns its native object.</summary>
		public object Shape;
		public bool Visible = true;
		public int LineType;
		public Dictionary<EMcGeomExtendedProperties, object> Props = new Dictionary<EMcGeomExtendedProperties, object>();
		public McObjectId SubentId;
		/// <summary>Pinned copies of the string properties handed out as char*.</summary>
		private readonly Dictionary<EMcGeomExtendedProperties, GCHandle> strings = new Dictionary<EMcGeomExtendedProperties, GCHandle>();

		public GeEntityGeom Copy()
		{
			GeEntityGeom c = new GeEntityGeom { Type = Type, Visible = Visible, LineType = LineType, SubentId = SubentId };
			c.Props = new Dictionary<EMcGeomExtendedProperties, object>(Props);
			GeEntity3d w = Shape as GeEntity3d;
			c.Shape = w != null ? w.Clone() : Shape;
			return c;
		}

		/// <summary>Replaces the shape, disposing the wrapper held before.</summary>
		public void SetShape(EntityGeomType type, object shape)
		{
			IDisposable old = Shape as IDisposable;
			if (old != null && !ReferenceEquals(old, shape))
				old.Dispose();
			Type = type;
			Shape = shape;
		}

		public unsafe char* String(EMcGeomExtendedProperties key)
		{
			object v;
			GCHandle h;
			strings.TryGetValue(key, out h);
			char* p = GeText.Pin(ref h, Props.TryGetValue(key, out v) ? v as string ?? "" : "");
			strings[key] = h;
			return p;
		}

		public void Release()
		{
			SetShape(EntityGeomType.kNull, null);
			foreach (GCHandle h in strings.Values)
				h.Free();
			strings.Clear();
		}

		/// <summary>The type of the entity geometry that holds a curve.</summary>
		public static EntityGeomType CurveType(GeCurve c)
		{
			if (c is GeLineSeg)
				return EntityGeomType.kLine;
			if (c is GeLine)
				return EntityGeomType.kXLine;
			if (c is GeArc)
				return EntityGeomType.kCircArc;
			if (c is GeEllipArc)
				return EntityGeomType.kEllipticArc;
			if (c is GePline)
				return EntityGeomType.kPolyline;
			return EntityGeomType.kSpline;
		}

		/// <summary>An empty wrapper of the shape of a type, read from a stream.</summary>
		public static GeEntity3d NewShape(EntityGeomType type)
		{
			switch (type)
			{
				case EntityGeomType.kLine: return new LineSeg3d();
				case EntityGeomType.kXLine: return new Line3d(Point3d.Origin, Vector3d.XAxis);
				case EntityGeomType.kCircArc: return new CircArc3d();
				case EntityGeomType.kEllipticArc: return new EllipArc3d();
				case EntityGeomType.kPolyline: return new Polyline3d();
				case EntityGeomType.kSpline: return new NurbCurve3d();
				case EntityGeomType.kPlaneSegment: return new Plane3d();
				case EntityGeomType.kSphereSegment: return new Sphere();
				case EntityGeomType.kCylinderSegment: return new Cylinder();
				case EntityGeomType.kConeSegment: return new Cone();
				case EntityGeomType.kTorusSegment: return new Torus();
				case EntityGeomType.kMesh: return new Mesh();
				case EntityGeomType.kText: return new TextGeom();
				case EntityGeomType.kHatch: return new Hatch();
				case EntityGeomType.kRepeatedShape: return new RepeatedShape();
				case EntityGeomType.kMcsObjGeomRef: return new ObjGeomRef();
				case EntityGeomType.kTriangleSegment: return new Triangle();
			}
			return null;
		}
	}
}

internal static unsafe class Kernel
{
	private static GeEntityGeom G(McsEntityGeometry* p)
	{
		return GeHandles.Get<GeEntityGeom>((void*)p->Obj);
	}

	/// <summary>A block for a native entity geometry; Free (or DeleteEntityGeometry) destroys what it holds.</summary>
	internal static void* Allocate(ulong size)
	{
		return GeHandles.Raw(size, b => Destroy((McsEntityGeometry*)b));
	}

	internal static void Free(void* p)
	{
		GeHandles.Free(p);
	}

	/// <summary>Builds an empty entity geometry in place (also one embedded in another native object).</summary>
	internal static McsEntityGeometry* ConstructEntityGeometry(McsEntityGeometry* p)
	{
		p->Obj = (IntPtr)GeHandles.New(new GeEntityGeom());
		return p;
	}

	/// <summary>Destroys an entity geometry built in place, leaving its memory.</summary>
	internal static void Destroy(McsEntityGeometry* p)
	{
		if (p->Obj == IntPtr.Zero)
			return;
		G(p).Release();
		GeHandles.Free((void*)p->Obj);
		p->Obj = IntPtr.Zero;
	}

	private static McsEntityGeometry* Construct(McsEntityGeometry* p, EntityGeomType type, object shape)
	{
		ConstructEntityGeometry(p);
		G(p).SetShape(type, shape);
		return p;
	}

	internal static McsEntityGeometry* ConstructEntityGeometry(McsEntityGeometry* p, mcsObjGeomRef* o) { return Construct(p, EntityGeomType.kMcsObjGeomRef, new ObjGeomRef(o)); }
	internal static McsEntityGeometry* ConstructEntityGeometry(McsEntityGeometry* p, mcsTorus* o) { return Construct(p, EntityGeomType.kTorusSegment, new Torus(o)); }
	internal static McsEntityGeometry* ConstructEntityGeometry(McsEntityGeometry* p, SphereUtils.mcsCylinder o) { return Construct(p, EntityGeomType.kCylinderSegment, new Cylinder(o)); }
	internal static McsEntityGeometry* ConstructEntityGeometry(McsEntityGeometry* p, SphereUtils.mcsSphere o) { return Construct(p, EntityGeomType.kSphereSegment, new Sphere(o)); }
	internal static McsEntityGeometry* ConstructEntityGeometry(McsEntityGeometry* p, SphereUtils.mcsCone o) { return Construct(p, EntityGeomType.kConeSegment, new Cone(o)); }
	internal static McsEntityGeometry* ConstructEntityGeometry(McsEntityGeometry* p, mcsMesh* o) { return Construct(p, EntityGeomType.kMesh, new Mesh(o)); }
	internal static McsEntityGeometry* ConstructEntityGeometry(McsEntityGeometry* p, mcsRepeatedShape* o) { return Construct(p, EntityGeomType.kRepeatedShape, new RepeatedShape(o)); }
	internal static McsEntityGeometry* ConstructEntityGeometry(McsEntityGeometry* p, mcsHatch* o) { return Construct(p, EntityGeomType.kHatch, new Hatch(o)); }
	internal static McsEntityGeometry* ConstructEntityGeometry(McsEntityGeometry* p, mcsText* o) { return Construct(p, EntityGeomType.kText, new TextGeom(o)); }

	internal static McsEntityGeometry* ConstructEntityGeometry(McsEntityGeometry* p, McGePlane* o)
	{
		return Construct(p, EntityGeomType.kPlaneSegment, new Plane3d((McGePlane*)GeHandles.New(GeHandles.Get<GeObject>(o).Copy()), GeEntityDelFlag.kOwnIt));
	}

	internal static McsEntityGeometry* ConstructEntityGeometry(McsEntityGeometry* p, McGeCurve3d* o)
	{
		ConstructEntityGeometry(p);
		Set(p, o);
		return p;
	}

	internal static McsEntityGeometry* ConstructEntityGeometry(McsEntityGeometry* p, McGePoint3d* o)
	{
		return Construct(p, EntityGeomType.kPoint, new Point3d(o));
	}

	internal static void AssignEntityGeometry(McsEntityGeometry* dst, McsEntityGeometry* src)
	{
		if (dst == src)
			return;
		GeEntityGeom copy = G(src).Copy();
		GeEntityGeom d = G(dst);
		d.Release();
		d.Type = copy.Type;
		d.Shape = copy.Shape;
		d.Visible = copy.Visible;
		d.LineType = copy.LineType;
		d.Props = copy.Props;
		d.SubentId = copy.SubentId;
	}

	internal static void DeleteEntityGeometry(McsEntityGeometry* p, uint flags)
	{
		GeHandles.Free(p);
	}

	/// <summary>The shape of a kind, made (empty) when the geometry holds another.</summary>
	private static T Slot<T>(McsEntityGeometry* p, EntityGeomType type) where T : GeEntity3d, new()
	{
		GeEntityGeom g = G(p);
		T shape = g.Shape as T;
		if (shape == null)
		{
			shape = new T();
			g.SetShape(type, shape);
		}
		return shape;
	}

	/// <summary>The shape of a kind, or null when the geometry holds another.</summary>
	internal static T Held<T>(McsEntityGeometry* p) where T : GeEntity3d
	{
		return G(p).Shape as T;
	}

	internal static mcsText* GetText(McsEntityGeometry* p) { return Slot<TextGeom>(p, EntityGeomType.kText).op_Implicit(); }
	internal static void AssignText(mcsText* dst, mcsText* src) { GeHandles.Assign(dst, src); }
	internal static mcsHatch* GetHatch(McsEntityGeometry* p) { return Slot<Hatch>(p, EntityGeomType.kHatch).op_Implicit(); }
	internal static void AssignHatch(mcsHatch* dst, mcsHatch* src) { Hatch.umHatchCopy(dst, src); }
	internal static mcsMesh* GetMeshSurf(McsEntityGeometry* p) { return Slot<Mesh>(p, EntityGeomType.kMesh).op_Implicit(); }
	internal static void AssignMesh(mcsMesh* dst, mcsMesh* src) { GeHandles.Assign(dst, src); }
	internal static SphereUtils.mcsSphere GetSphereSurf(McsEntityGeometry* p) { return Slot<Sphere>(p, EntityGeomType.kSphereSegment).op_Implicit(); }
	internal static void AssignSphere(SphereUtils.mcsSphere dst, SphereUtils.mcsSphere src) { GeHandles.Assign(dst, src); }
	internal static SphereUtils.mcsCylinder GetCylinderSurf(McsEntityGeometry* p) { return Slot<Cylinder>(p, EntityGeomType.kCylinderSegment).op_Implicit(); }
	internal static void AssignCylinder(SphereUtils.mcsCylinder dst, SphereUtils.mcsCylinder src) { GeHandles.Assign(dst, src); }
	internal static mcsTorus* GetTorusSurf(McsEntityGeometry* p) { return Slot<Torus>(p, EntityGeomType.kTorusSegment).op_Implicit(); }
	internal static void AssignTorus(mcsTorus* dst, mcsTorus* src) { NativeApi.AssignTorus(dst, src); }
	internal static mcsObjGeomRef* GetRefObj(McsEntityGeometry* p) { return Slot<ObjGeomRef>(p, EntityGeomType.kMcsObjGeomRef).op_Implicit(); }
	internal static void AssignRefObj(mcsObjGeomRef* dst, mcsObjGeomRef* src) { NativeMethods.CopyObjGeomRef(dst, src); }

	internal static void SetNull(McsEntityGeometry* p)
	{
		G(p).SetShape(EntityGeomType.kNull, null);
	}

	internal static bool IsNull(McsEntityGeometry* p)
	{
		return G(p).Type == EntityGeomType.kNull;
	}

	/// <summary>Holds a copy of a curve.</summary>
	internal static void Set(McsEntityGeometry* p, McGeCurve3d* c)
	{
		GeCurve copy = (GeCurve)GeHandles.Get<GeCurve>(c).Copy();
		G(p).SetShape(GeEntityGeom.CurveType(copy), Curve3d.Wrap(copy));
	}

	internal static void Set(McsEntityGeometry* p, McGePoint3d* pt)
	{
		G(p).SetShape(EntityGeomType.kPoint, new Point3d(pt));
	}

	/// <summary>The curve held, as the kernel curve itself (changes to it change the geometry); null for other shapes.</summary>
	internal static McGeCurve3d* AsCurve(McsEntityGeometry* p)
	{
		Curve3d c = G(p).Shape as Curve3d;
		return c == null ? null : (McGeCurve3d*)GeHandles.New(c.GeObj);
	}

	/// <summary>The plane held, as the kernel plane itself; null for other shapes.</summary>
	internal static McGePlane* AsPlane(McsEntityGeometry* p)
	{
		Plane3d plane = G(p).Shape as Plane3d;
		return (object)plane == null ? null : (McGePlane*)GeHandles.New(plane.GeObj);
	}

	/// <summary>The box of a point, a curve, a hatch's contours, a mesh's vertices or a text; empty for the other shapes.</summary>
	internal static BoundBlock Bounds(McsEntityGeometry* p)
	{
		object shape = G(p).Shape;
		if (shape is Point3d)
			return new BoundBlock((Point3d)shape, (Point3d)shape);
		if (shape is Curve3d)
			return ((Curve3d)shape).OrthoBoundBlock();
		if (shape is TextGeom)
			return ((TextGeom)shape).BoundBlock;
		BoundBlock box = new BoundBlock(true);
		if (shape is Hatch && ((Hatch)shape).Contours != null)
			foreach (Polyline3d contour in ((Hatch)shape).Contours)
				box.MergeWith(contour.OrthoBoundBlock());
		if (shape is Mesh)
		{
			Mesh mesh = (Mesh)shape;
			for (int r = 0; r < mesh.NumRows; r++)
				for (int c = 0; c < mesh.NumCols; c++)
					box.ExtendTo(mesh[r, c]);
		}
		return box;
	}

	internal static Point3d ClosestPointTo(McsEntityGeometry* p, Point3d pnt, Tolerance tol)
	{
		object shape = G(p).Shape;
		if (shape is Point3d)
			return (Point3d)shape;
		if (shape is Curve3d)
			return ((Curve3d)shape).ClosestPointTo(pnt, tol);
		if (shape is Plane3d)
			return ((Plane3d)shape).ClosestPointTo(pnt, tol);
		return Point3d.Unknown;
	}

	/// <summary>The distance from a point to the point, curve or plane held; double.MaxValue for other shapes.</summary>
	internal static double DistanceTo(McsEntityGeometry* p, Point3d pnt)
	{
		GeEntityGeom g = G(p);
		if (g.Shape is Point3d)
			return ((Point3d)g.Shape).DistanceTo(pnt);
		Curve3d c = g.Shape as Curve3d;
		if ((object)c != null)
			return c.DistanceTo(pnt);
		Plane3d plane = g.Shape as Plane3d;
		if ((object)plane != null)
			return Math.Abs(GeHandles.Get<GePlane>(plane.op_Implicit()).SignedDistance(pnt));
		return double.MaxValue;
	}

	internal static bool TransformBy(McsEntityGeometry* p, McGeMatrix3d* m)
	{
		GeEntityGeom g = G(p);
		Matrix3d tfm = Matrix3d.FromNative(m);
		if (g.Shape is Point3d)
			g.Shape = ((Point3d)g.Shape).TransformBy(tfm);
		else if (g.Shape is GeEntity3d)
			((GeEntity3d)g.Shape).TransformBy(tfm);
		return true;
	}

	internal static bool IsEqualTo(McsEntityGeometry* p, McsEntityGeometry* other, McGeTol* tol, bool geomOnly)
	{
		return Equal(G(p), G(other), GeScratch.Tol(tol), geomOnly);
	}

	internal static bool IsEqual(McsEntityGeometry* p, McsEntityGeometry* other)
	{
		return Equal(G(p), G(other), Tolerance.Global, false);
	}

	private static bool Equal(GeEntityGeom a, GeEntityGeom b, Tolerance tol, bool geomOnly)
	{
		if (a.Type != b.Type)
			return false;
		bool same;
		if (a.Shape is Point3d)
			same = b.Shape is Point3d && ((Point3d)a.Shape).IsEqualTo((Point3d)b.Shape, tol);
		else if (a.Shape is GeEntity3d)
			same = ((GeEntity3d)a.Shape).IsEqualTo(b.Shape, tol);
		else
			same = a.Shape == null && b.Shape == null;
		if (!same || geomOnly)
			return same;
		if (a.Visible != b.Visible || a.LineType != b.LineType || a.Props.Count != b.Props.Count)
			return false;
		foreach (KeyValuePair<EMcGeomExtendedProperties, object> kv in a.Props)
		{
			object v;
			if (!b.Props.TryGetValue(kv.Key, out v) || !Equals(kv.Value, v))
				return false;
		}
		return true;
	}

	/// <summary>Copies the properties that props names from another geometry.</summary>
	internal static void SetPropertiesFrom(McsEntityGeometry* p, McsEntityGeometry* other, McMatchPropEnum props)
	{
		GeEntityGeom d = G(p), s = G(other);
		MatchPropEnum m = (MatchPropEnum)props;
		if ((m & MatchPropEnum.Color) != 0)
			CopyProp(d, s, EMcGeomExtendedProperties.kColor);
		if ((m & MatchPropEnum.Layer) != 0)
			CopyProp(d, s, EMcGeomExtendedProperties.kLayerName);
		if ((m & MatchPropEnum.LineType) != 0)
		{
			d.LineType = s.LineType;
			CopyProp(d, s, EMcGeomExtendedProperties.kLineTypeName);
		}
		if ((m & MatchPropEnum.LineTypeScale) != 0)
			CopyProp(d, s, EMcGeomExtendedProperties.kLineTypeScale);
		if ((m & MatchPropEnum.Lineweight) != 0)
			CopyProp(d, s, EMcGeomExtendedProperties.kLineWeight);
		if ((m & MatchPropEnum.GsMarker) != 0)
			CopyProp(d, s, EMcGeomExtendedProperties.kGSMarker);
		if ((m & MatchPropEnum.Visibility) != 0)
			d.Visible = s.Visible;
	}

	private static void CopyProp(GeEntityGeom d, GeEntityGeom s, EMcGeomExtendedProperties key)
	{
		object v;
		if (s.Props.TryGetValue(key, out v))
			d.Props[key] = v;
		else
			d.Props.Remove(key);
	}

	internal static EntityGeometryTypeEnum GetGeometryType(McsEntityGeometry* p) { return (EntityGeometryTypeEnum)G(p).Type; }

	/// <summary>Sets the type: a type other than that of the shape held empties the geometry's shape.</summary>
	internal static void SetGeometryType(McsEntityGeometry* p, EntityGeometryTypeEnum type)
	{
		GeEntityGeom g = G(p);
		if ((EntityGeomType)type != g.Type)
			g.SetShape((EntityGeomType)type, (EntityGeomType)type == EntityGeomType.kPoint ? (object)Point3d.Origin : GeEntityGeom.NewShape((EntityGeomType)type));
	}

	internal static void SetLineType(McsEntityGeometry* p, int lineType) { G(p).LineType = lineType; }
	internal static int GetLineType(McsEntityGeometry* p) { return G(p).LineType; }
	internal static McObjectId GetSubentId(McsEntityGeometry* p) { return G(p).SubentId; }
	internal static void SetSubentId(McsEntityGeometry* p, McObjectId id) { G(p).SubentId = id; }
	internal static bool GetVisible(McsEntityGeometry* p) { return G(p).Visible; }
	internal static void SetVisible(McsEntityGeometry* p, bool visible) { G(p).Visible = visible; }

	private static T Prop<T>(McsEntityGeometry* p, EMcGeomExtendedProperties key, T absent)
	{
		object v;
		return G(p).Props.TryGetValue(key, out v) ? (T)v : absent;
	}

	/// <summary>An integer property; the GS marker is -1 (none) until set.</summary>
	internal static int GetInteger(McsEntityGeometry* p, EMcGeomExtendedProperties key) { return Prop(p, key, key == EMcGeomExtendedProperties.kGSMarker ? -1 : 0); }
	internal static void SetInteger(McsEntityGeometry* p, EMcGeomExtendedProperties key, int value) { G(p).Props[key] = value; }
	/// <summary>A double property; the line type scale is 1 until set.</summary>
	internal static double GetDouble(McsEntityGeometry* p, EMcGeomExtendedProperties key) { return Prop(p, key, key == EMcGeomExtendedProperties.kLineTypeScale ? 1.0 : 0.0); }
	internal static void SetDouble(McsEntityGeometry* p, EMcGeomExtendedProperties key, double value) { G(p).Props[key] = value; }
	internal static char* GetString(McsEntityGeometry* p, EMcGeomExtendedProperties key) { return G(p).String(key); }
	internal static void SetString(McsEntityGeometry* p, EMcGeomExtendedProperties key, string value) { G(p).Props[key] = value ?? ""; }

	/// <summary>Writes the type, the properties and the shape.</summary>
	internal static hresult WriteEntityGeometry(McsEntityGeometry* p, IMcsStream* s)
	{
		GeEntityGeom g = G(p);
		McStream ms = McStream.FromNative(s);
		bool ok = ms.PutInt((int)g.Type) && ms.PutBool(g.Visible) && ms.PutInt(g.LineType) && ms.PutInt(g.Props.Count);
		foreach (KeyValuePair<EMcGeomExtendedProperties, object> kv in g.Props)
		{
			ok = ok && ms.PutInt((int)kv.Key);
			if (kv.Value is int)
				ok = ok && ms.PutInt(0) && ms.PutInt((int)kv.Value);
			else if (kv.Value is double)
				ok = ok && ms.PutInt(1) && ms.PutDouble((double)kv.Value);
			else
				ok = ok && ms.PutInt(2) && ms.PutString(kv.Value as string);
		}
		if (g.Shape is Point3d)
			ok = ok && ms.PutPoint((Point3d)g.Shape);
		else if (g.Shape is IMcStreamSerializable)
			ok = ok && ((IMcStreamSerializable)g.Shape).write(ms) == hresult.s_Ok;
		return ok ? hresult.s_Ok : hresult.e_Fail;
	}

	internal static hresult ReadEntityGeometry(McsEntityGeometry* p, IMcsStream* s)
	{
		McStream ms = McStream.FromNative(s);
		int type, lineType, count;
		bool visible;
		if (!(ms.GetInt(out type) && ms.GetBool(out visible) && ms.GetInt(out lineType) && ms.GetInt(out count)))
			return hresult.e_Fail;
		Dictionary<EMcGeomExtendedProperties, object> props = new Dictionary<EMcGeomExtendedProperties, object>();
		for (int i = 0; i < count; i++)
		{
			int key, kind;
			if (!(ms.GetInt(out key) && ms.GetInt(out kind)))
				return hresult.e_Fail;
			int iv;
			double dv;
			string sv;
			if (kind == 0 && ms.GetInt(out iv))
				props[(EMcGeomExtendedProperties)key] = iv;
			else if (kind == 1 && ms.GetDouble(out dv))
				props[(EMcGeomExtendedProperties)key] = dv;
			else if (kind == 2 && ms.GetString(out sv))
				props[(EMcGeomExtendedProperties)key] = sv;
			else
				return hresult.e_Fail;
		}
		object shape = null;
		if ((EntityGeomType)type == EntityGeomType.kPoint)
		{
			Point3d pt = Point3d.Origin;
			if (!ms.GetPoint(ref pt))
				return hresult.e_Fail;
			shape = pt;
		}
		else
		{
			GeEntity3d w = GeEntityGeom.NewShape((EntityGeomType)type);
			if (w is IMcStreamSerializable && ((IMcStreamSerializable)w).read(ms) != hresult.s_Ok)
				return hresult.e_Fail;
			shape = w;
		}
		GeEntityGeom g = G(p);
		g.SetShape((EntityGeomType)type, shape);
		g.Visible = visible;
		g.LineType = lineType;
		g.Props = props;
		return hresult.s_Ok;
	}
}
