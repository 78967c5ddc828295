// Stand-in for the native side of the dimensions (Pelvira.Dimensions): the dimension interfaces
// of an entity (in the engine stand-in every interface of an object is the object's own pointer,
// so the handles only take it over) and the host's dialog and list of fits, which the console
// host does not have. The dimension's points and values are kept by its engine object
// (McEntity.NativeGet/NativeSet). Compiled into the core.
using System;

/// <summary>Native interfaces of the dimensions (opaque).</summary>
internal struct IMcDimension { }
internal struct IMcLinearDimension { }
internal struct IMcRadialDimension { }
internal struct IMcDiametralDimension { }
internal struct IMcAngularDimension { }

internal partial class McDimensionHandle
{
	internal unsafe McDimensionHandle(IUnknown* unknown) { DimensionPtr = (IMcDimension*)unknown; }
	private unsafe void ReleasePointer() { DimensionPtr = null; }
}

internal partial class McLinearDimensionHandle
{
	internal unsafe McLinearDimensionHandle(IUnknown* unknown) { LinearDimensionPtr = (IMcLinearDimension*)unknown; }
	private unsafe void ReleasePointer() { LinearDimensionPtr = null; }
}

internal partial class McRadialDimensionHandle
{
	internal unsafe McRadialDimensionHandle(IUnknown* unknown) { RadialDimensionPtr = (IMcRadialDimension*)unknown; }
	private unsafe void ReleasePointer() { RadialDimensionPtr = null; }
}

internal partial class McDiametralDimensionHandle
{
	internal unsafe McDiametralDimensionHandle(IUnknown* unknown) { DiametralDimensionPtr = (IMcDiametralDimension*)unknown; }
	private unsafe void ReleasePointer() { DiametralDimensionPtr = null; }
}

internal partial class McAngularDimensionHandle
{
	internal unsafe McAngularDimensionHandle(IUnknown* unknown) { AngularDimensionPtr = (IMcAngularDimension*)unknown; }
	private unsafe void ReleasePointer() { AngularDimensionPtr = null; }
}

internal partial class Module1
{
	/// <summary>The host's dialog of fits: the console host has none, so no fit is chosen.</summary>
	internal static unsafe int SelectFitsDlg(IMcDimension* dimension, HWND__* owner)
	{
		return 0;
	}

	/// <summary>The host places the list of fits of the drawing's dimensions: the console host draws no list.</summary>
	internal static void PlaceFitList()
	{
	}
}
