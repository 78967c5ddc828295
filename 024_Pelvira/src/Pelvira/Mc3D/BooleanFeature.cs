using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
	/// <summary>
	/// Представляет твердотельный объект, определенный смоделированной геометрией а также параметрами с оределением топологии.
	/// </summary>
	/// <seealso cref="Pelvira.Mc3D.FeatureEntity"/>
	public partial class BooleanFeature : FeatureEntity
	{

		/// <summary>
		/// Представляет указатель на объект API ядра. Использовать <see cref="GetImpObj()">GetImpObj()</see>
		/// для получения прямого доступа к API объекта.
		/// </summary>
		[System.NonSerialized()]
		internal unsafe IMc3dBooleanFeature *m_pClass;
		/// <summary>
		/// Resolves the boolean interface once and caches it until mcs_reset clears it.
		/// </summary>
		internal unsafe IMc3dBooleanFeature* GetImpObj()
		{
			if (m_pClass == null)
			{
				// The handle is disposed right after its pointer is copied into m_pClass.
				using (BooleanFeatureHandle handle = new BooleanFeatureHandle((IUnknown*)GetIntPtr()))
				{
					m_pClass = handle;
				}
			}
			return m_pClass;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bCallFromDispose)
		{
			// Drops the cached pointer so it is not used after the base reset.
			m_pClass = null;
			base.mcs_reset(bCallFromDispose);
		}

		/// <summary>
		/// Each read builds a new list through GetOtherItems; nothing is cached here.
		/// </summary>
		public System.Collections.Generic.List<McObjectId> OtherItems
		{
			get
			{
				return GetOtherItems();
			}
		}
	}
}
