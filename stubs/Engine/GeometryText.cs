// Stand-in for the native text geometry of the geometric kernel behind TextGeom (mcsText and the
// Module1 functions that TextGeom calls): a kernel object with the text, its style, origin,
// direction, alignments, width, height, oblique angle, width scale, word wrap, background mask
// and whether it turns to face the camera.
// The host has no fonts here: the text's box (Prepare) takes each character as wide as its height
// times the width scale, set out from the origin by the alignments. Compiled into the core, where
// the native code was.
using System;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.Engine;
using Pelvira.Geometry;

/// <summary>Native text (opaque: the handle of a kernel GeText).</summary>
internal struct mcsText { }

/// <summary>The native alignments, numbered as HorizTextAlign and VertTextAlign.</summary>
internal enum McsHorizTextAlignEnum
{
}

internal enum McsVertTextAlignEnum
{
}

namespace Pelvira.Engine
{
	internal sealed class GeText : GeObject
	{
		public string Text = "", Style = "";
		public Point3d Origin = Point3d.Origin;
		public Vector3d Direction = Vector3d.XAxis;
		public HorizTextAlign Horiz;
		public VertTextAlign Vert = VertTextAlign.Bottom;
		public double Width, Height = 1.0, Oblique, Scale = 1.0;
		public bool WordWrap, Mask, AlignedToCamera;
		/// <summary>The pinned copies of Text and Style handed out as char*.</summary>
		[NonSerialized]
		public GCHandle TextPin, StylePin;

		public override GeObject Copy()
		{
			GeText c = (GeText)MemberwiseClone();
			c.TextPin = default(GCHandle);
			c.StylePin = default(GCHandle);
			return c;
		}

		public override void Transform(Matrix3d m)
		{
			double s = m.GetScale();
			Origin = Origin.TransformBy(m);
			Direction = Direction.TransformBy(m).GetNormal();
			Height *= s;
			Width *= s;
		}

		public static unsafe char* Pin(ref GCHandle pin, string s)
		{
			if (pin.IsAllocated)
			{
				char[] old = (char[])pin.Target;
				if (new string(old, 0, old.Length - 1) == s)
					return (char*)pin.AddrOfPinnedObject();
				pin.Free();
			}
			pin = GCHandle.Alloc((s + "\0").ToCharArray(), GCHandleType.Pinned);
			return (char*)pin.AddrOfPinnedObject();
		}

		~GeText()
		{
			if (TextPin.IsAllocated)
				TextPin.Free();
			if (StylePin.IsAllocated)
				StylePin.Free();
		}

		/// <summary>The box of the text: its corner, the run of the text and its height.</summary>
		public void Box(out Point3d corner, out Vector3d run, out Vector3d up)
		{
			Vector3d dir = Direction.IsZeroLength() ? Vector3d.XAxis : Direction.GetNormal();
			Vector3d normal = dir.IsParallelTo(Vector3d.ZAxis) ? Vector3d.XAxis : Vector3d.ZAxis;
			up = normal.CrossProduct(dir).GetNormal() * Height;
			double length = Text.Length * Height * Scale;
			run = dir * (WordWrap && Width > 0 ? Math.Min(Width, length) : length);
			corner = Origin - run * ((int)Horiz / 2.0) - up * ((2 - (int)Vert) / 2.0);
		}

		public bool IsEqualTo(GeText o, Tolerance tol)
		{
			return Text == o.Text && Style == o.Style && Origin.IsEqualTo(o.Origin, tol) && Direction.IsEqualTo(o.Direction, tol)
				&& Horiz == o.Horiz && Vert == o.Vert && Math.Abs(Width - o.Width) <= tol.EqualPoint && Math.Abs(Height - o.Height) <= tol.EqualPoint
				&& Math.Abs(Oblique - o.Oblique) <= tol.EqualVector && Math.Abs(Scale - o.Scale) <= tol.EqualVector && WordWrap == o.WordWrap && Mask == o.Mask && AlignedToCamera == o.AlignedToCamera;
		}

		public bool Write(McStream ms)
		{
			return ms.PutString(Text) && ms.PutString(Style) && ms.PutPoint(Origin) && ms.PutVector(Direction) && ms.PutInt((int)Horiz) && ms.PutInt((int)Vert)
				&& ms.PutDouble(Width) && ms.PutDouble(Height) && ms.PutDouble(Oblique) && ms.PutDouble(Scale) && ms.PutBool(WordWrap) && ms.PutBool(Mask) && ms.PutBool(AlignedToCamera);
		}

		public bool Read(McStream ms)
		{
			int h = 0, v = 0;
			bool ok = ms.GetString(out Text) && ms.GetString(out Style) && ms.GetPoint(ref Origin) && ms.GetVector(ref Direction) && ms.GetInt(out h) && ms.GetInt(out v)
				&& ms.GetDouble(out Width) && ms.GetDouble(out Height) && ms.GetDouble(out Oblique) && ms.GetDouble(out Scale) && ms.GetBool(out WordWrap) && ms.GetBool(out Mask) && ms.GetBool(out AlignedToCamera);
			Horiz = (HorizTextAlign)h;
			Vert = (VertTextAlign)v;
			return ok;
		}
	}

	/// <summary>A string of a native text: the text (0) or its style (1).</summary>
	internal unsafe struct GeTextString
	{
		public mcsText* Text;
		public int Which;
	}
}

internal unsafe partial class Module1
{
	private static GeText T(mcsText* p) { return GeHandles.Get<GeText>(p); }

	internal static mcsText* cyr(ulong size) { return (mcsText*)GeHandles.New(new GeText()); }
	internal static mcsText* dde(mcsText* p) { return p; }
	internal static void dcd(void* p) { GeHandles.Free(p); }
	internal static void ___CxxCallUnwindDelDtor(delegate*<void*, void> dtor, void* p) { dtor(p); }
	internal static void cpt(mcsText* dst, mcsText* src) { GeHandles.Assign(dst, src); }

	internal static hresult ega(mcsText* p, IMcsStream* s) { return T(p).Write(McStream.FromNative(s)) ? hresult.s_Ok : hresult.e_Fail; }
	internal static hresult efz(mcsText* p, IMcsStream* s) { return T(p).Read(McStream.FromNative(s)) ? hresult.s_Ok : hresult.e_Fail; }

	internal static GeTextString dke(mcsText* p) { return new GeTextString { Text = p, Which = 0 }; }
	internal static GeTextString dkb(mcsText* p) { return new GeTextString { Text = p, Which = 1 }; }

	internal static char* ehw(GeTextString s)
	{
		GeText t = T(s.Text);
		return s.Which == 0 ? GeText.Pin(ref t.TextPin, t.Text) : GeText.Pin(ref t.StylePin, t.Style);
	}

	internal static void SetText(mcsText* p, string text) { T(p).Text = text ?? ""; }
	internal static void SetTextStyle(mcsText* p, string style) { T(p).Style = style ?? ""; }

	/// <summary>A double of the text handed out by pointer (read at once by the caller).</summary>
	private static double* D(double value)
	{
		double* d = (double*)GeScratch.Take(1);
		*d = value;
		return d;
	}

	internal static McGePoint3d* djz(mcsText* p) { return T(p).Origin.op_Implicit(); }
	internal static void djy(mcsText* p, McGePoint3d* v) { T(p).Origin = new Point3d(v); }
	internal static McGeVector3d* djx(mcsText* p) { return T(p).Direction.op_Implicit(); }
	internal static void djw(mcsText* p, McGeVector3d* v) { T(p).Direction = new Vector3d(v); }
	internal static McsHorizTextAlignEnum djv(mcsText* p) { return (McsHorizTextAlignEnum)T(p).Horiz; }
	internal static void dju(mcsText* p, McsHorizTextAlignEnum v) { T(p).Horiz = (HorizTextAlign)v; }
	internal static McsVertTextAlignEnum djt(mcsText* p) { return (McsVertTextAlignEnum)T(p).Vert; }
	internal static void djs(mcsText* p, McsVertTextAlignEnum v) { T(p).Vert = (VertTextAlign)v; }
	internal static double* djr(mcsText* p) { return D(T(p).Width); }
	internal static void djq(mcsText* p, double v) { T(p).Width = v; }
	internal static double* djp(mcsText* p) { return D(T(p).Height); }
	internal static void djo(mcsText* p, double v) { T(p).Height = v; }
	internal static double* djn(mcsText* p) { return D(T(p).Oblique); }
	internal static void djm(mcsText* p, double v) { T(p).Oblique = v; }
	internal static double* djl(mcsText* p) { return D(T(p).Scale); }
	internal static void djk(mcsText* p, double v) { T(p).Scale = v; }
	internal static bool djj(mcsText* p) { return T(p).WordWrap; }
	internal static void dji(mcsText* p, bool v) { T(p).WordWrap = v; }
	internal static bool TextAlignedToCamera(mcsText* p) { return T(p).AlignedToCamera; }
	internal static void SetTextAlignedToCamera(mcsText* p, bool v) { T(p).AlignedToCamera = v; }
	internal static bool cyq(mcsText* p) { return T(p).Mask; }
	internal static void cyp(mcsText* p, bool v) { T(p).Mask = v; }
	internal static void efy(mcsText* p, McGeMatrix3d* m) { T(p).Transform(Matrix3d.FromNative(m)); }
	internal static bool efv(mcsText* p, mcsText* other, McGeTol* tol) { return T(p).IsEqualTo(T(other), GeScratch.Tol(tol)); }

	/// <summary>Lays the text out; its box goes into bounds when one is given.</summary>
	internal static void efw(mcsText* p, mcsBoundBlock* bounds)
	{
		if (bounds == null)
			return;
		Point3d corner;
		Vector3d run, up;
		T(p).Box(out corner, out run, out up);
		GeHandles.Get<GeBoundBlock>(bounds).Set(corner, run, up, Vector3d.Zero);
	}
}
