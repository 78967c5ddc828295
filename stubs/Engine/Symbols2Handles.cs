// Stand-in for the native interfaces of the remaining symbol objects (axes and axis grids, measures,
// technical text, ranges, view sorters, SPDS nodes, datum targets, surface identifiers, ISO welds,
// linear marks, breaks, annotations, dimension numbers) and the handles that take one of them from
// an object's IUnknown for a moment: in the engine stand-in every interface of an object is the
// object's own pointer, and the release lets go of the handle's reference only. Compiled into the core.

/// <summary>Native interfaces of the symbol objects (opaque).</summary>
internal struct IMcBreak { }
internal struct IMcDatumTarget { }
internal struct IMcDimNumber { }
internal struct IMcIsoWeld { }
internal struct IMcEntityLinearMark { }
internal struct IMcAnnotation { }
internal struct IMcVSSorter { }
internal struct ISpdsAxis { }
internal struct ISpdsEntityCLine { }
internal struct ISpdsGrid { }
internal struct ISpdsRectGrid { }
internal struct ISpdsPolarGrid { }
internal struct ISpdsEntityCLOrient { }
internal struct ISpdsNode { }
internal struct IMcMeasure { }
internal struct IMcRange { }
internal struct IMcTText { }
internal struct IMcFeatureIdentifier { }

/// <summary>The native schemes of a measure's value (as MeasureShemaEnum, whose values it has).</summary>
internal enum MeasureShema
{
	MeasureEmpty = 0,
	MeasureProperty = 0x1,
	MeasureDistance = 0x2,
	MeasureAngle = 0x4,
	MeasurePerimeter = 0x8,
	MeasureArea = 0x10,
	MeasureText = 0x20,
	MeasureCalc = 0x40,
	MeasureNotes = 0x80,
	MeasureAreaCpx = 0x100
}

namespace Pelvira.CommonServices
{
	/// <summary>The native rich-edit control of a technical text (opaque).</summary>
	internal struct CMcNetRichEdit { }
}

internal sealed unsafe class NativeGridHandle : InterfacePtr<ISpdsGrid>
{
	internal NativeGridHandle(IUnknown* unknown) : base(unknown) { }
}

internal sealed unsafe class NativeRectGridHandle : InterfacePtr<ISpdsRectGrid>
{
	internal NativeRectGridHandle(IUnknown* unknown) : base(unknown) { }
}

internal sealed unsafe class NativePolarGridHandle : InterfacePtr<ISpdsPolarGrid>
{
	internal NativePolarGridHandle(IUnknown* unknown) : base(unknown) { }
}

internal sealed unsafe class NativeOrientLineHandle : InterfacePtr<ISpdsEntityCLOrient>
{
	internal NativeOrientLineHandle(IUnknown* unknown) : base(unknown) { }
}

internal sealed unsafe class NativeTextHandle : InterfacePtr<IMcTText>
{
	internal NativeTextHandle(IUnknown* unknown) : base(unknown) { }
}

internal partial class FeatureIdentifierHandle
{
	internal unsafe FeatureIdentifierHandle(IUnknown* unknown) { FeatureIdentifierNative = (IMcFeatureIdentifier*)unknown; }
	private unsafe void ReleaseNative() { FeatureIdentifierNative = null; }
}

internal partial class BreakHandle
{
	internal unsafe BreakHandle(IUnknown* unknown) { BreakNative = (IMcBreak*)unknown; }
	private unsafe void ReleaseNative() { BreakNative = null; }
}

internal partial class DatumTargetHandle
{
	internal unsafe DatumTargetHandle(IUnknown* unknown) { DatumTargetNative = (IMcDatumTarget*)unknown; }
	private unsafe void ReleaseNative() { DatumTargetNative = null; }
}

internal partial class DimNumberHandle
{
	internal unsafe DimNumberHandle(IUnknown* unknown) { DimNumberNative = (IMcDimNumber*)unknown; }
	private unsafe void ReleaseNative() { DimNumberNative = null; }
}

internal partial class IsoWeldHandle
{
	internal unsafe IsoWeldHandle(IUnknown* unknown) { IsoWeldNative = (IMcIsoWeld*)unknown; }
	private unsafe void ReleaseNative() { IsoWeldNative = null; }
}

internal partial class LinearMarkHandle
{
	internal unsafe LinearMarkHandle(IUnknown* unknown) { LinearMarkNative = (IMcEntityLinearMark*)unknown; }
	private unsafe void ReleaseNative() { LinearMarkNative = null; }
}

internal partial class McAnnotationHandle
{
	internal unsafe McAnnotationHandle(IUnknown* unknown) { AnnotationPtr = (IMcAnnotation*)unknown; }
	private unsafe void ReleasePointer() { AnnotationPtr = null; }
}

internal partial class McSorterVSHandle
{
	internal unsafe McSorterVSHandle(IUnknown* unknown) { Pointer = (IMcVSSorter*)unknown; }
	private unsafe void aaya() { Pointer = null; }
}

internal partial class RangeHandle
{
	internal unsafe RangeHandle(IUnknown* unknown) { Pointer = (IMcRange*)unknown; }
	private unsafe void aaso() { Pointer = null; }
}

internal partial class NativeAxisHandle
{
	internal unsafe NativeAxisHandle(IUnknown* unknown) { NativePointer = (ISpdsAxis*)unknown; }
	private unsafe void ReleaseNative() { NativePointer = null; }
}

internal partial class NativeLineEntityHandle
{
	internal unsafe NativeLineEntityHandle(IUnknown* unknown) { NativePointer = (ISpdsEntityCLine*)unknown; }
	private unsafe void ReleaseNative() { NativePointer = null; }
}

internal partial class NativeMeasureHandle
{
	internal unsafe NativeMeasureHandle(IUnknown* unknown) { NativePointer = (IMcMeasure*)unknown; }
	private unsafe void ReleaseNative() { NativePointer = null; }
}

internal partial class NativeNodeHandle
{
	internal unsafe NativeNodeHandle(IUnknown* unknown) { NativePointer = (ISpdsNode*)unknown; }
	private unsafe void ReleaseNative() { NativePointer = null; }
}
