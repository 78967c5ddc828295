// Stand-in for the native side of McEntityExtension: the engine's extension classes (the object
// an extension of a class id makes: an Mc3dSolid, a table), the binding of such an object to an entity, the
// handlers of it that 008 calls, and the raw block of the extension's property source. Compiled
// into the core.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;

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

		public McEntityExtension(McEntity pNetEntBindTo, Guid extObjClass)
		{
			Bind(pNetEntBindTo, extObjClass);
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
				m_Extension = extClass == Mc3dSolid.TypeID ? new Mc3dSolid() : extClass == Pelvira.Symbols.Tables.McTable.TypeID ? new Pelvira.Symbols.Tables.McTable() : McObjectManager.Create(extClass) as McEntity;
			m_BoundEntity = entity;
			m_ExtClass = extClass;
			return true;
		}

		/// <summary>Writes the class of the extension object (the engine rebuilds the object itself from the entity).</summary>
		public override hresult write(McStream stream)
		{
			return stream.PutGUID(m_ExtClass) ? hresult.s_Ok : hresult.e_Fail;
		}

		/// <summary>Reads what write wrote: the extension object of the class is made again for the bound entity.</summary>
		private hresult ReadExtension(McStream stream)
		{
			Guid extClass = Guid.Empty;
			if (!stream.GetGUID(ref extClass))
				return hresult.e_Fail;
			return m_BoundEntity == null || bind(m_BoundEntity, Module1.rco(extClass)) ? hresult.s_Ok : hresult.e_Fail;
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

		/// <summary>The solid is rebuilt from its features by the engine; the stand-in's body keeps itself, so only the change is taken.</summary>
		public hresult OnUpdate()
		{
			Mc3dSolid solid = m_Extension as Mc3dSolid;
			if (solid == null)
				return hresult.e_Fail;
			solid.GeomChanged = false;
			return hresult.s_Ok;
		}

		/// <summary>The entity moved: its solid's body moves with it.</summary>
		public void OnTransform(Matrix3d tfm)
		{
			Mc3dSolid solid = m_Extension as Mc3dSolid;
			if (solid != null)
				solid.GetSolidBody().TransformBy(tfm);
		}

		/// <summary>The objects the extension object depends on, or null (RigidDependsOnly is the engine's; the stand-in knows no other kind).</summary>
		public List<McObjectId> GetDependsOn(bool AutoReplaceSubentIdByParentId, bool RigidDependsOnly)
		{
			return m_Extension?.GetDependsOn(AutoReplaceSubentIdByParentId);
		}

		/// <summary>The objects that depend on the extension object, or null.</summary>
		public List<McObjectId> GetDependent()
		{
			return m_Extension?.GetDependent();
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("ExtClass", m_ExtClass);
		}
	}
}
