// Stand-in for the native side of the standard geometric objects (DbLine, DbPolyline, DbCircle,
// DbText, splines, arcs, rays, construction lines, curves), images, foreign entities and text
// styles: their class ids and native interfaces,
// taken from the object's IUnknown (in the engine stand-in every interface of an object is the
// object's own pointer; a release lets go of the wrapper's reference only). The geometry of such an
// object is held by its native entity as an EntityGeometry. Compiled into the core.
using System;

/// <summary>The class ids of the engine's standard geometric objects.</summary>
internal static class StdObjectClassIds
{
	internal static readonly Guid Geometry = new Guid("6B2D5E00-7C41-4A8E-9F13-2D5A8C7E1B40");
	internal static readonly Guid Point = new Guid("6B2D5E01-7C41-4A8E-9F13-2D5A8C7E1B40");
	internal static readonly Guid Line = new Guid("6B2D5E02-7C41-4A8E-9F13-2D5A8C7E1B40");
	internal static readonly Guid Polyline = new Guid("6B2D5E03-7C41-4A8E-9F13-2D5A8C7E1B40");
	internal static readonly Guid Circle = new Guid("6B2D5E04-7C41-4A8E-9F13-2D5A8C7E1B40");
	internal static readonly Guid Text = new Guid("6B2D5E05-7C41-4A8E-9F13-2D5A8C7E1B40");
	internal static readonly Guid Ray = new Guid("6B2D5E06-7C41-4A8E-9F13-2D5A8C7E1B40");
	internal static readonly Guid XLine = new Guid("6B2D5E07-7C41-4A8E-9F13-2D5A8C7E1B40");
	internal static readonly Guid Spline = new Guid("6B2D5E08-7C41-4A8E-9F13-2D5A8C7E1B40");
	internal static readonly Guid Arc = new Guid("6B2D5E09-7C41-4A8E-9F13-2D5A8C7E1B40");
	internal static readonly Guid EllipticArc = new Guid("6B2D5E0A-7C41-4A8E-9F13-2D5A8C7E1B40");
	internal static readonly Guid BlockRef = new Guid("6B2D5E0B-7C41-4A8E-9F13-2D5A8C7E1B40");
}

internal struct IMcLine { }

internal partial class LinePtr
{
	internal unsafe LinePtr(IUnknown* unknown)
	{
		Handle = (IMcLine*)unknown;
	}

	private unsafe void Release()
	{
		Handle = null;
	}
}

internal struct IMcPolyline { }

internal partial class PolylinePtr
{
	internal unsafe PolylinePtr(IUnknown* unknown)
	{
		Handle = (IMcPolyline*)unknown;
	}

	private unsafe void Release()
	{
		Handle = null;
	}
}

internal struct IMcCircle { }

internal partial class CirclePtr
{
	internal unsafe CirclePtr(IUnknown* unknown)
	{
		Handle = (IMcCircle*)unknown;
	}

	private unsafe void Release()
	{
		Handle = null;
	}
}

internal struct IMcRay { }

internal partial class RayPtr
{
	internal unsafe RayPtr(IUnknown* unknown)
	{
		Handle = (IMcRay*)unknown;
	}

	private unsafe void Release()
	{
		Handle = null;
	}
}

internal struct IMcXLine { }

internal partial class XLinePtr
{
	internal unsafe XLinePtr(IUnknown* unknown)
	{
		Handle = (IMcXLine*)unknown;
	}

	private unsafe void Release()
	{
		Handle = null;
	}
}

internal struct IMcCurve { }

internal partial class CurvePtr
{
	internal unsafe CurvePtr(IUnknown* unknown)
	{
		Handle = (IMcCurve*)unknown;
	}

	private unsafe void Release()
	{
		Handle = null;
	}
}

internal struct IMcText { }

internal partial class TextHandle
{
	internal unsafe TextHandle(IUnknown* unknown)
	{
		NativePointer = (IMcText*)unknown;
	}

	private unsafe void OnFinalize()
	{
		NativePointer = null;
	}
}

internal struct IMcSpline { }

internal partial class SplinePtr
{
	internal unsafe SplinePtr(IUnknown* unknown)
	{
		Handle = (IMcSpline*)unknown;
	}

	private unsafe void Release()
	{
		Handle = null;
	}
}

internal struct IMcArc { }

internal partial class ArcPtr
{
	internal unsafe ArcPtr(IUnknown* unknown)
	{
		Handle = (IMcArc*)unknown;
	}

	private unsafe void Release()
	{
		Handle = null;
	}
}

internal struct IMcEllipticArc { }

internal partial class EllipticArcHandle
{
	internal unsafe EllipticArcHandle(IUnknown* unknown)
	{
		NativePointer = (IMcEllipticArc*)unknown;
	}

	private unsafe void OnFinalize()
	{
		NativePointer = null;
	}
}

internal struct IMcImageRef { }

internal partial class ImageRefHandle
{
	internal unsafe ImageRefHandle(IUnknown* unknown)
	{
		NativePointer = (IMcImageRef*)unknown;
	}

	private unsafe void OnFinalize()
	{
		NativePointer = null;
	}
}

internal struct IMcAlienEntity { }

internal partial class AlienEntityHandle
{
	internal unsafe AlienEntityHandle(IUnknown* unknown)
	{
		NativePointer = (IMcAlienEntity*)unknown;
	}

	private unsafe void OnFinalize()
	{
		NativePointer = null;
	}
}

internal struct IMcTextStyle { }

internal partial class McTextStyleHandle
{
	internal unsafe McTextStyleHandle(IUnknown* unknown)
	{
		TextStylePtr = (IMcTextStyle*)unknown;
	}

	private unsafe void ReleasePointer()
	{
		TextStylePtr = null;
	}
}
