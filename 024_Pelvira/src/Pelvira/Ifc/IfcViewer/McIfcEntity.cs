/*
 * Wraps a native IFC entity and exposes its properties through the database entity. GetImpObj
 * turns base.GetIntPtr into a typed pointer through a short-lived IfcEntityHandle and caches it in
 * m_pClass until mcs_reset clears it. Property reads go through DbEntity.ObjectProperties, where
 * GetAttributeProperty looks values up under names ending in "IFC". DynamicPropertyNames tells
 * reserved names apart by prefix.
 */
namespace Pelvira.Ifc.IfcViewer
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using Pelvira.DatabaseServices;

	public class McIfcEntity : McEntity, IMcIfcEntity
	{
		/// <summary>
		/// Holds one write-only switch whose value goes straight to Module1.sgk; nothing is kept
		/// here to read back.
		/// </summary>
		public static class IfcProcessExtension
		{
			public static global::System.Boolean IsDefault
			{
				[param: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
				set
				{
					global::Module1.sgk(value);
				}
			}
		}

		/// <summary>
		/// Cached native pointer; null means GetImpObj must build it again.
		/// </summary>
		[global::System.NonSerialized]
		internal unsafe global::IMcIfcEntityImpl* m_pClass;

		internal unsafe McIfcEntity(global::IMcIfcEntityImpl* p)
			: base((global::IMcEntity*)p)
		{
		}

		internal unsafe global::IMcIfcEntityImpl* GetImpObj()
		{
			global::IfcEntityHandle handle;
			global::IfcEntityHandle pending = default(global::IfcEntityHandle);
			if (this.m_pClass == null)
			{
				handle = new global::IfcEntityHandle((global::IUnknown*)base.GetIntPtr());
				bool flag = false;
				try
				{
					// pending is set before the conversion so that, if the conversion throws, the
					// finally block still disposes the handle.
					pending = handle;
					this.m_pClass = (global::IMcIfcEntityImpl*)handle;
					flag = true;
				}
				finally
				{
					if (!flag)
					{
						((global::System.IDisposable)pending).Dispose();
					}
				}
				((global::System.IDisposable)handle).Dispose();
			}
			return this.m_pClass;
		}

		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool bCallFromDispose)
		{
			// Clears the cached pointer before the base reset, so the next GetImpObj rebuilds it
			// from base.GetIntPtr.
			this.m_pClass = null;
			base.mcs_reset(bCallFromDispose);
		}

		public class DynamicPropertyNames
		{
			[return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			public static bool IsSystemName(string propertyName)
			{
				if (propertyName == null)
				{
					return false;
				}
				// A prefix match, so "IfcType" and "IfcTypeName" both count as system names while
				// "MyIfcId" does not; null returns false above.
				if (!propertyName.StartsWith(IfcId) && !propertyName.StartsWith(IfcType) && !propertyName.StartsWith(IfcMaterialsName) && !propertyName.StartsWith(IfcLayerName) && !propertyName.StartsWith(FileName) && !propertyName.StartsWith(IfcFileLastModificationUtcTime))
				{
					return false;
				}
				return true;
			}

			public const string IfcId = "IfcId";

			public const string IfcType = "IfcType";

			public const string IfcMaterialsName = "MaterialsName";

			public const string IfcLayerName = "LayerName";

			public const string FileName = "FileName";
			
			public const string IfcFileLastModificationUtcTime = "IfcFileLastModificationUtcTime";
		}

		public virtual global::System.Collections.Generic.IEnumerable<global::Pelvira.DatabaseServices.McProperty> GetProperties()
		{
			return this.DbEntity.ObjectProperties.GetProps();
		}

		public virtual global::System.Object GetAttributeProperty(global::System.String stName)
		{
			// First tries the name with "IFC" appended: for stName "Width" the key is "WidthIFC".
			global::System.Object obj = this.DbEntity.ObjectProperties.GetValueEx(stName + "IFC", null);
			if (obj == null)
			{
				// Fallback scan in the order GetNames returns: the first name that starts with
				// stName plus "2c" and ends with "IFC", such as "Width2cxIFC", wins; with no match
				// obj stays null.
				global::System.Collections.Generic.List<global::System.String>.Enumerator enumerator = this.DbEntity.ObjectProperties.GetNames().GetEnumerator();
				if (enumerator.MoveNext())
				{
					do
					{
						global::System.String name = enumerator.Current;
						if (name.StartsWith(stName + "2c") && name.EndsWith("IFC"))
						{
							obj = this.DbEntity.ObjectProperties.GetValueEx(name, null);
							break;
						}
					}
					while (enumerator.MoveNext());
				}
			}
			return obj;
		}

		public virtual void SetAttributeProperty(global::System.String stName, global::System.Object value)
		{
			this.AddProperty(stName, "", -1, value);
		}

		public virtual event global::System.EventHandler Selected
		{
			// Synchronized locks on the instance, so concurrent subscribe and unsubscribe calls
			// cannot lose a combined delegate.
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				this.m_selected = (global::System.EventHandler)global::System.Delegate.Combine(this.m_selected, value);
			}
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				this.m_selected = (global::System.EventHandler)global::System.Delegate.Remove(this.m_selected, value);
			}
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		protected virtual void raise_Selected(global::System.Object value0, global::System.EventArgs value1)
		{
			// Copies the delegate first so a handler removed on another thread between the check
			// and the call cannot leave a null to invoke.
			global::System.EventHandler eventHandler = this.m_selected;
			if (eventHandler != null)
			{
				eventHandler(value0, value1);
			}
		}

		public void Make2d()
		{
		}

		[return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual global::System.Boolean Erase()
		{
			return this.DbEntity.Erase();
		}

		private global::System.EventHandler m_selected;
	}
}
