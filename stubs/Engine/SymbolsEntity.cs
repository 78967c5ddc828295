// Stand-in for the native side of the entity constructor chain: the native entity that a new
// managed entity (a symbol, a table ...) is made with, the interfaces of an entity taken from its
// IUnknown (in the engine stand-in every interface of an object is the object's own pointer), and
// the native entity's own properties, held by the engine object in its object property group
// (where McDbEntity.ObjectProperties reads them). Compiled into the core.
using System;
using Pelvira.Constants.ObjectOverlays;
using Pelvira.Engine;

/// <summary>Native interface of an entity with overlay contours (opaque).</summary>
internal struct IMcCdEntity { }

internal partial class CdEntityPtr
{
	internal unsafe CdEntityPtr(IUnknown* unknown)
	{
		Handle = (IMcCdEntity*)unknown;
	}

	private unsafe void Release()
	{
		Handle = null;
	}
}

namespace Pelvira.DatabaseServices
{
	public partial class McEntity
	{
		/// <summary>An empty wrapper: a derived class (a custom object) gives it its native entity.</summary>
		public McEntity()
		{
		}

		/// <summary>
		/// The wrapper of a native entity. A null pointer asks the engine for a new native entity of
		/// this class (not yet in a document), whose managed object is this wrapper.
		/// </summary>
		internal unsafe McEntity(IMcEntity* p)
		{
			m_pPtr = p != null ? (IMcObject*)p : (IMcObject*)new DrawingObject(this, ClassID).Native;
		}

		/// <summary>A property of the native entity (of its object property group unless another is named), or the default when it has none.</summary>
		internal T NativeGet<T>(string name, T byDefault, int group = (int)McProperties.PropertyType.Object)
		{
			object value;
			EngineObject native = NativeEntity;
			return native != null && native.Properties(group).TryGetValue(name, out value) && value is T ? (T)value : byDefault;
		}

		/// <summary>Sets a property of the native entity (of its object property group unless another is named).</summary>
		internal void NativeSet(string name, object value, int group = (int)McProperties.PropertyType.Object)
		{
			EngineObject native = NativeEntity;
			if (native != null)
				native.Properties(group)[name] = value;
		}

		private unsafe EngineObject NativeEntity
		{
			get { return EngineObject.FromNative(GetIntPtr()); }
		}
	}

	public partial class McCdEntity
	{
		public McCdEntity()
		{
		}

		internal unsafe McCdEntity(IMcCdEntity* p) : base((IMcEntity*)p)
		{
		}

		/// <summary>The McCdEntity wrapper of a native entity (any entity of the engine, a custom object's too).</summary>
		internal static unsafe new McObject CastFrom(IntPtr native)
		{
			return native == IntPtr.Zero ? null : new McCdEntity((IMcCdEntity*)native);
		}

		/// <summary>How the entity takes part in the overlay of objects (kept by the engine object, as for overlapped objects).</summary>
		public virtual OverlayOptionsEnum OverlayOptions
		{
			get { return NativeGet("OverlayOptions", default(OverlayOptionsEnum), Module1.OverlayGroup); }
			set { NativeSet("OverlayOptions", value, Module1.OverlayGroup); }
		}

		public virtual double ZLevel
		{
			get { return NativeGet("ZLevel", 0.0, Module1.OverlayGroup); }
			set { NativeSet("ZLevel", value, Module1.OverlayGroup); }
		}

		public virtual double ZOrder
		{
			get { return NativeGet("ZOrder", 0.0, Module1.OverlayGroup); }
			set { NativeSet("ZOrder", value, Module1.OverlayGroup); }
		}
	}
}
