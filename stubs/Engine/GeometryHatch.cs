// Stand-in for the native hatch of the geometric kernel behind 024's Hatch (mcsHatch and the
// umHatch* functions that Hatch calls): a native block laid out as the hatch's data (style,
// pattern type, angle, spacing, pattern name, scale, background colour, double pattern, automatic
// origin, origin, and a gradient fill's name and colours), which Hatch reads and writes directly, and the handles of its contours (kernel
// polylines, which the Polyline3d views of Contours share). The host's hatch dialog is not here:
// ShowHatchDlg shows none and reports it cancelled. Compiled into the core, where the native code was.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.Engine;
using Pelvira.Geometry;

/// <summary>A pattern name of a native hatch: a fixed buffer of wide characters.</summary>
internal unsafe struct mcsHatchPattName
{
	public fixed char name[64];

	public char* GetBuffer()
	{
		fixed (char* p = name)
			return p;
	}
}

internal struct mcsHatchPoint2d
{
	public double fX, fY;
}

/// <summary>The data of a native hatch.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct mcsHatchGeom
{
	public HatchStyle style;
	public PatternType pattType;
	public double fAngle;
	public double fSpacing;
	public double fScale;
	public mcsHatchPattName cPattName;
	public int color;
	[MarshalAs(UnmanagedType.U1)]
	public bool bDoubl;
	[MarshalAs(UnmanagedType.U1)]
	public bool bAutoOrig;
	public mcsHatchPoint2d ptOrig;
	/// <summary>A gradient fill (1) rather than a pattern (0), the gradient's name and its two colours.</summary>
	public int objType;
	public mcsHatchPattName gradName;
	public int gradColor1;
	public int gradColor2;
}

/// <summary>Native hatch: its data and the handle of the list of its contours' handles.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct mcsHatch
{
	public mcsHatchGeom geom;
	public IntPtr contours;
}

namespace Pelvira.Geometry
{
	public partial class Hatch
	{
		private static unsafe List<IntPtr> C(void* p)
		{
			return GeHandles.Get<List<IntPtr>>((void*)((mcsHatch*)p)->contours);
		}

		/// <summary>A new native hatch: a user-defined pattern at scale 1 with an automatic origin and no contours.</summary>
		internal static unsafe mcsHatch* umHatchNew()
		{
			mcsHatch* h = (mcsHatch*)GeHandles.Raw((ulong)sizeof(mcsHatch), b => umHatchContoursClear((void*)b));
			h->geom.fScale = 1.0;
			h->geom.bAutoOrig = true;
			h->contours = (IntPtr)GeHandles.New(new List<IntPtr>());
			return h;
		}

		/// <summary>The native assignment: the data and copies of the contours of src.</summary>
		internal static unsafe void umHatchCopy(void* dst, mcsHatch* src)
		{
			if (dst == src)
				return;
			umHatchContoursClear(dst);
			((mcsHatch*)dst)->geom = src->geom;
			foreach (IntPtr c in C(src))
				C(dst).Add((IntPtr)GeHandles.New(GeHandles.Get<GeObject>((void*)c).Copy()));
		}

		internal static unsafe void umHatchContoursClear(void* p)
		{
			List<IntPtr> contours = C(p);
			if (contours == null)
				return;
			foreach (IntPtr c in contours)
				GeHandles.Free((void*)c);
			contours.Clear();
		}

		internal static unsafe void umHatchContourAdd(void* p, mcsPline3d* contour)
		{
			C(p).Add((IntPtr)GeHandles.New(GeHandles.Get<GeObject>(contour).Copy()));
		}

		internal static unsafe int umHatchContoursCountGet(void* p) { return C(p).Count; }

		internal static unsafe mcsPline3d* umHatchContourGet(void* p, int i) { return (mcsPline3d*)C(p)[i]; }

		/// <summary>A solid fill: the SOLID pattern, or lines of a user pattern without spacing.</summary>
		internal static unsafe bool umHatchSolid(void* p)
		{
			mcsHatch* h = (mcsHatch*)p;
			string name = ToManagedString(h->geom.cPattName.GetBuffer());
			return string.Equals(name, "SOLID", StringComparison.OrdinalIgnoreCase)
				|| (h->geom.pattType == PatternType.UserDefined && h->geom.fSpacing <= 0.0);
		}

		private static unsafe string ToManagedString(char* s) { return new string(s); }
		private static Color FromNativeColor(uint color) { return BimCvt.convert(color); }
		private static uint ToNativeColor(Color color) { return BimCvt.convert(color); }

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool ShowHatchDlg(out EntityGeometry inEntHatch, IntPtr parent)
		{
			inEntHatch = null;
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool ShowHatchDlg(out EntityGeometry inEntHatch, IntPtr parent, uint dwUndefinedStateMask, uint dwHiddenFieldsMask)
		{
			inEntHatch = null;
			return false;
		}
	}
}
