// Stand-in for the native side of the obsolete reinforcement objects (rods, dots, clamps,
// frames, distributions, zones, schematic views, reinforced areas and trajectories): their native
// interfaces and the handles that take one of them from an object's IUnknown for a moment (in the
// engine stand-in every interface of an object is the object's own pointer, and the release lets
// go of the handle's reference only). Compiled into the core.

/// <summary>Native interfaces of the obsolete reinforcement objects (opaque).</summary>
internal struct IMcPerpendicularTrajectory { }
internal struct IMcPolylineTrajectory { }
internal struct IMcRayTrajectory { }
internal struct IMcRfDistributionZone { }
internal struct IMcRfSchematicView { }
internal struct IMcRfZone { }
internal struct IMcTrajectory { }
internal struct ISpdsBaseRod { }
internal struct ISpdsClamp { }
internal struct ISpdsDistribution { }
internal struct ISpdsDot { }
internal struct ISpdsReFrame { }
internal struct ISpdsReinforcedArea { }
internal struct ISpdsRod { }
internal struct ISpdsRodTrajectory { }

internal partial class ClampPtr
{
	internal unsafe ClampPtr(IUnknown* unknown) { ClampPointer = (ISpdsClamp*)unknown; }
	private unsafe void Release() { ClampPointer = null; }
}

internal partial class DistributionHandle
{
	internal unsafe DistributionHandle(IUnknown* unknown) { NativePointer = (ISpdsDistribution*)unknown; }
	private unsafe void OnFinalize() { NativePointer = null; }
}

internal partial class DistributionZonePtr
{
	internal unsafe DistributionZonePtr(IUnknown* unknown) { DistributionZonePointer = (IMcRfDistributionZone*)unknown; }
	private unsafe void Release() { DistributionZonePointer = null; }
}

internal partial class DotPtr
{
	internal unsafe DotPtr(IUnknown* unknown) { DotPointer = (ISpdsDot*)unknown; }
	private unsafe void Release() { DotPointer = null; }
}

internal partial class ReFramePtr
{
	internal unsafe ReFramePtr(IUnknown* unknown) { FramePointer = (ISpdsReFrame*)unknown; }
	private unsafe void Release() { FramePointer = null; }
}

internal partial class PerpendicularTrajectoryHandle
{
	internal unsafe PerpendicularTrajectoryHandle(IUnknown* unknown) { NativePointer = (IMcPerpendicularTrajectory*)unknown; }
	private unsafe void OnFinalize() { NativePointer = null; }
}

internal partial class PolylineTrajectoryHandle
{
	internal unsafe PolylineTrajectoryHandle(IUnknown* unknown) { NativePointer = (IMcPolylineTrajectory*)unknown; }
	private unsafe void OnFinalize() { NativePointer = null; }
}

internal partial class RayTrajectoryHandle
{
	internal unsafe RayTrajectoryHandle(IUnknown* unknown) { NativePointer = (IMcRayTrajectory*)unknown; }
	private unsafe void OnFinalize() { NativePointer = null; }
}

internal partial class ReinforcedAreaPtr
{
	internal unsafe ReinforcedAreaPtr(IUnknown* unknown) { ReinforcedAreaPointer = (ISpdsReinforcedArea*)unknown; }
	private unsafe void Release() { ReinforcedAreaPointer = null; }
}

internal partial class RodPtr
{
	internal unsafe RodPtr(IUnknown* unknown) { RodPointer = (ISpdsRod*)unknown; }
	private unsafe void Release() { RodPointer = null; }
}

internal partial class RodTrajectoryHandle
{
	internal unsafe RodTrajectoryHandle(IUnknown* unknown) { NativePointer = (ISpdsRodTrajectory*)unknown; }
	private unsafe void OnFinalize() { NativePointer = null; }
}

internal partial class SchematicViewPtr
{
	internal unsafe SchematicViewPtr(IUnknown* unknown) { SchematicViewPointer = (IMcRfSchematicView*)unknown; }
	private unsafe void Release() { SchematicViewPointer = null; }
}

internal partial class TrajectoryHandle
{
	internal unsafe TrajectoryHandle(IUnknown* unknown) { NativePointer = (IMcTrajectory*)unknown; }
	private unsafe void OnFinalize() { NativePointer = null; }
}

internal partial class RfZonePtr
{
	internal unsafe RfZonePtr(IUnknown* unknown) { RfZonePointer = (IMcRfZone*)unknown; }
	private unsafe void Release() { RfZonePointer = null; }
}

internal partial class BaseRodPtr
{
	internal unsafe BaseRodPtr(IUnknown* unknown) { BaseRodPointer = (ISpdsBaseRod*)unknown; }
	private unsafe void Release() { BaseRodPointer = null; }
}
