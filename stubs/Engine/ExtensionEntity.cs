// Stand-in for the native side of McEntityExtension: the engine's extension classes (the objects
// an extension of a class id makes: an Mc3dSolid), the binding of such an object to an entity, the
// handlers that the extension hands on to it, and the raw block of the extension's property
// source. Compiled into the core.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.CustomObjectBase;

internal struct McEntExtProps { }

internal unsafe partial class Module1
{
	internal static readonly _GUID GUID_NULL = default(_GUID);

	/// <summary>The managed Guid in the native GUID layout.</summary>
	internal static _GUID rco(Guid guid)
	{
		byte[] b = guid.ToByteArray();
		return new _GUID { Data1 = BitConverter.ToUInt32(b, 0), Data2 = BitConverter.ToUInt16(b, 4), Data3 = BitConverter.ToUInt16(b, 6), Data4 = BitConverter.ToUInt64(b, 8) };
	}

	internal static Guid ExtensionGuid(_GUID g)
	{
		byte[] b = new byte[16];
		BitConverter.GetBytes(g.Data1).CopyTo(b, 0);
		BitConverter.GetBytes(g.Data2).CopyTo(b, 4);
		BitConverter.GetBytes(g.Data3).CopyTo(b, 6);
		BitConverter.GetBytes(g.Data4).CopyTo(b, 8);
		return new Guid(b);
	}

	/// <summary>The engine's extension classes: the object an extension of each class id is made of.</summary>
	internal static readonly Dictionary<Guid, Func<McEntity>> ExtensionClasses = new Dictionary<Guid, Func<McEntity>>
	{
		{ Mc3dSolid.TypeID, () => new Mc3dSolid() },
	};

	internal static void* usk(ulong size)
	{
		return (void*)Marshal.AllocHGlobal((IntPtr)(long)size);
	}

	/// <summary>Constructs the extension's property block in place: it shows the entity's properties.</summary>
	internal static McEntExtProps* rgk(McEntExtProps* block, IMcEntity* entity, int flags)
	{
		return block;
	}

	internal static void uvh(void* block)
	{
		Marshal.FreeHGlobal((IntPtr)block);
	}
}

namespace Pelvira.Objects
{
	public partial class McEntityExtension
	{
		/// <summary>The entity this extension is bound to, null while unbound.</summary>
		internal McEntity m_BoundEntity;
		/// <summary>The class of the extension object (e.g. Mc3dSolid.TypeID), empty for none.</summary>
		internal Guid m_ExtClass;

		/// <summary>The extension object made of the class and bound to the entity, null while unbound.</summary>
		internal McEntity m_Extension;

		public McEntityExtension()
		{
		}

		public McEntityExtension(McEntity pNetEntBindTo, Guid extObjClass)
		{
			Bind(pNetEntBindTo, extObjClass);
		}

		protected McEntityExtension(SerializationInfo info, StreamingContext context)
		{
			m_ExtClass = (Guid)info.GetValue("ExtClass", typeof(Guid));
		}

		public McEntity BoundEntity
		{
			get { return m_BoundEntity; }
		}

		public Guid ExtensionClass
		{
			get { return m_ExtClass; }
		}

		public bool IsBound
		{
			get { return m_BoundEntity != null; }
		}

		/// <summary>Binds the extension object of the class (made once, kept over a new binding) to the entity.</summary>
		private bool bind(McEntity entity, _GUID extObjClass)
		{
			if (entity == null)
				return false;
			Guid extClass = Module1.ExtensionGuid(extObjClass);
			if (m_Extension == null || extClass != m_ExtClass)
			{
				Func<McEntity> make;
				m_Extension = Module1.ExtensionClasses.TryGetValue(extClass, out make) ? make() : McObjectManager.Create(extClass) as McEntity;
			}
			m_BoundEntity = entity;
			m_ExtClass = extClass;
			return true;
		}

		/// <summary>Lets the entity go together with the extension object.</summary>
		public bool Unbind()
		{
			if (!IsBound)
				return false;
			m_BoundEntity = null;
			m_Extension = null;
			return true;
		}

		/// <summary>The extension object as T (e.g. the Mc3dSolid), null when unbound or of another class.</summary>
		public T Cast<T>() where T : class
		{
			return m_Extension as T;
		}

		public void OnDraw(GeometryBuilder dc)
		{
			if (m_Extension != null)
				m_Extension.OnDraw(dc);
		}

		public hresult OnEdit(Point3d pnt, McEntity.EditFlags lFlag)
		{
			return m_Extension == null ? hresult.e_Fail : m_Extension.OnEdit(pnt, lFlag);
		}

		public hresult PlaceObject(McEntity.PlaceFlags lInsertType)
		{
			return m_Extension == null ? hresult.e_Fail : m_Extension.PlaceObject(lInsertType);
		}

		public hresult OnEvent(McEntity.Events ev, object param)
		{
			return m_Extension == null ? hresult.e_Fail : m_Extension.OnEvent(ev, param);
		}

		/// <summary>The objects the extension object depends on (RigidDependsOnly is the engine's; the stand-in knows no other kind).</summary>
		public List<McObjectId> GetDependsOn(bool AutoReplaceSubentIdByParentId, bool RigidDependsOnly)
		{
			return m_Extension == null ? new List<McObjectId>() : m_Extension.GetDependsOn(AutoReplaceSubentIdByParentId);
		}

		public List<McObjectId> GetDependent()
		{
			return m_Extension == null ? new List<McObjectId>() : m_Extension.GetDependent();
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("ExtClass", m_ExtClass);
		}
	}
}
