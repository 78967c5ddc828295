// Stand-in for the native side of McEntityExtension: the binding of an extension object (e.g. an
// Mc3dSolid, named by its class id) to an entity, and the raw block of the extension's property
// source. Compiled into the core.
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Pelvira.DatabaseServices;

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

		private bool bind(McEntity entity, _GUID extObjClass)
		{
			if (entity == null)
				return false;
			m_BoundEntity = entity;
			m_ExtClass = Module1.ExtensionGuid(extObjClass);
			return true;
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("ExtClass", m_ExtClass);
		}
	}
}
