// Stand-in for the native side of the core's handle classes (the small wrappers that hold one
// native interface of an engine object for a moment): taking the interface from the object's
// IUnknown, and releasing it. In the engine stand-in every interface of an object is the object's
// own pointer, and a release lets go of the wrapper's reference only. Compiled into the core.
using System;


/// <summary>Native interface (opaque).</summary>
internal struct IMcCalculator { }

/// <summary>Native interface (opaque).</summary>
internal struct IMcCalculatorManager { }

/// <summary>Native interface (opaque).</summary>
internal struct IMcGearGOSTCalculator { }

/// <summary>Native interface (opaque).</summary>
internal struct IMcMgdXmlPropertySrc { }

/// <summary>Native interface (opaque).</summary>
internal struct IMcNetCalculator { }

/// <summary>Native interface (opaque).</summary>
internal struct McDBElementFilterCtrl { }


internal partial class XmlPropertySourceHandle
{
	internal unsafe XmlPropertySourceHandle(IUnknown* unknown)
	{
		Native = (IMcMgdXmlPropertySrc*)unknown;
	}

	private unsafe void ReleaseNative()
	{
		Native = null;
	}
}

internal partial class CalculatorHandle
{
	internal unsafe CalculatorHandle(IUnknown* unknown)
	{
		Native = (IMcCalculator*)unknown;
	}

	private unsafe void ReleaseNative()
	{
		Native = null;
	}
}

internal partial class NetCalculatorHandle
{
	internal unsafe NetCalculatorHandle(IUnknown* unknown)
	{
		Native = (IMcNetCalculator*)unknown;
	}

	private unsafe void ReleaseNative()
	{
		Native = null;
	}
}

internal partial class GearGostCalculatorHandle
{
	internal unsafe GearGostCalculatorHandle(IUnknown* unknown)
	{
		Native = (IMcGearGOSTCalculator*)unknown;
	}

	private unsafe void ReleaseNative()
	{
		Native = null;
	}
}

internal partial class CalculatorManagerHandle
{
	internal unsafe CalculatorManagerHandle(IUnknown* unknown)
	{
		Native = (IMcCalculatorManager*)unknown;
	}

	private unsafe void ReleaseNative()
	{
		Native = null;
	}
}

namespace Pelvira.DataServices
{
	public partial class McNetDBElementFilterCtrl
	{
		private unsafe void ReleaseNative()
		{
			m_pNative = null;
		}
	}

	public partial class ObjectContainerManager
	{
		private unsafe void ReleaseNative()
		{
			m_pContainer = null;
		}
	}
}

/// <summary>Native interfaces of documents, objects and entities (opaque).</summary>
internal struct IMcDocument { }
internal struct IMcDbObject { }
internal struct IMcReferenceItem { }
internal struct IMcDbEntity { }
internal struct IMcEntity { }
internal struct IMcSelectionSet { }
internal struct IMcNetMcEntity { }
internal struct IMcNetMcCdEntity { }

internal partial class NativeDocumentHandle
{
	internal unsafe NativeDocumentHandle(IUnknown* unknown)
	{
		Pointer = (IMcDocument*)unknown;
	}

	private unsafe void ReleaseNativeObject()
	{
		Pointer = null;
	}
}

internal partial class NativeDbObjectHandle
{
	internal unsafe NativeDbObjectHandle(IUnknown* unknown)
	{
		Pointer = (IMcDbObject*)unknown;
	}

	private unsafe void ReleaseNativeObject()
	{
		Pointer = null;
	}
}

internal partial class NativeReferenceItemHandle
{
	internal unsafe NativeReferenceItemHandle(IUnknown* unknown)
	{
		Pointer = (IMcReferenceItem*)unknown;
	}

	private unsafe void ReleaseNativeObject()
	{
		Pointer = null;
	}
}

internal unsafe partial class NativeEntityHandle
{
	internal NativeEntityHandle(IUnknown* unknown)
	{
		EntityPointer = (IMcDbEntity*)unknown;
	}

	private void Release()
	{
		EntityPointer = null;
	}
}

internal partial class EntityPtr
{
	internal unsafe EntityPtr(IUnknown* unknown)
	{
		Handle = (IMcEntity*)unknown;
	}

	private unsafe void Release()
	{
		Handle = null;
	}
}

internal partial class SelectionSetWrapper
{
	internal unsafe SelectionSetWrapper(IUnknown* unknown)
	{
		SelectionSetPtr = (IMcSelectionSet*)unknown;
	}

	private unsafe void ypz()
	{
		SelectionSetPtr = null;
	}
}

internal partial class NativeMcEntityHandle
{
	internal unsafe NativeMcEntityHandle(IUnknown* unknown)
	{
		NativePointer = (IMcNetMcEntity*)unknown;
	}

	private unsafe void xsy()
	{
		NativePointer = null;
	}
}

internal partial class NativeMcCdEntityHandle
{
	internal unsafe NativeMcCdEntityHandle(IUnknown* unknown)
	{
		NativePointer = (IMcNetMcCdEntity*)unknown;
	}

	private unsafe void xta()
	{
		NativePointer = null;
	}
}

/// <summary>The native dynamic-dimension container (opaque).</summary>
internal struct IMcDynamicDimensionContainer { }

internal unsafe partial class NativeDimensionContainerHandle
{
	internal NativeDimensionContainerHandle(IUnknown* unknown)
	{
		DimensionContainerPointer = (IMcDynamicDimensionContainer*)unknown;
	}

	private void Release()
	{
		DimensionContainerPointer = null;
	}
}

/// <summary>Native interfaces of the standard geometric objects (opaque).</summary>
internal struct IMcGeometry { }
internal struct IMcPoint { }

internal partial class GeometryPtr
{
	internal unsafe GeometryPtr(IUnknown* unknown)
	{
		Handle = (IMcGeometry*)unknown;
	}

	private unsafe void Release()
	{
		Handle = null;
	}
}

internal partial class PointPtr
{
	internal unsafe PointPtr(IUnknown* unknown)
	{
		Handle = (IMcPoint*)unknown;
	}

	private unsafe void Release()
	{
		Handle = null;
	}
}

/// <summary>The native geometry builder and transient graphics (opaque).</summary>
internal struct IMcGeometryBuilder { }
internal struct IMcsGraphics { }

internal unsafe partial class ComPointerWrapper
{
	internal ComPointerWrapper(IUnknown* unknown)
	{
		nativePointer = (IMcGeometryBuilder*)unknown;
	}

	private void ReleasePointer()
	{
		nativePointer = null;
	}
}

/// <summary>Native interfaces of views, recent values and reports (opaque).</summary>
internal struct IMcsNativeView { }
internal struct IMcRecentValues { }
internal struct IMcReportManager { }

internal unsafe partial class NativeViewHolder
{
	internal NativeViewHolder(IUnknown* unknown)
	{
		nativePointer = (IMcsNativeView*)unknown;
	}

	private void Cleanup()
	{
		nativePointer = null;
	}
}

internal unsafe partial class RecentValuesHolder
{
	internal RecentValuesHolder(IUnknown* unknown)
	{
		nativePointer = (IMcRecentValues*)unknown;
	}

	private void Cleanup()
	{
		nativePointer = null;
	}
}

internal unsafe partial class ReportManagerHandle
{
	private void wuq()
	{
		ReportManager = null;
	}
}

/// <summary>The holder of the XML property source interface taken from an object's IUnknown.</summary>
internal unsafe class xy : IDisposable
{
	private IMcMgdXmlPropertySrc* pointer;

	internal xy(IUnknown* unknown)
	{
		pointer = (IMcMgdXmlPropertySrc*)unknown;
	}

	public static implicit operator IMcMgdXmlPropertySrc*(xy holder)
	{
		return holder.pointer;
	}

	public void Dispose()
	{
		pointer = null;
	}
}

/// <summary>The native layer interface (opaque).</summary>
internal struct IMcLayer { }

internal unsafe partial class McLayerHandle
{
	internal McLayerHandle(IUnknown* unknown)
	{
		LayerPtr = (IMcLayer*)unknown;
	}

	private void ReleasePointer()
	{
		LayerPtr = null;
	}
}
