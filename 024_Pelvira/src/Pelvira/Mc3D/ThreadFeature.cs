using System;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
	/// <summary>
	/// Представляет элемент, который нарезает внутреннюю или внешнюю резьбу в теле твердотельной модели.
	/// </summary>
	/// <seealso cref="Pelvira.Mc3D.FeatureEntity"/>
	public partial class ThreadFeature : FeatureEntity
	{

		/// <summary>
		/// Представляет указатель на объект API ядра. Использовать <see cref="GetImpObj()">GetImpObj()</see>
		/// для получения прямого доступа к API объекта.
		/// </summary>
		[System.NonSerialized()]
		internal unsafe IMc3dThreadFeature *m_pClass;
		/// <summary>
		/// Resolves the typed interface once and caches it in m_pClass until mcs_reset clears it.
		/// </summary>
		internal unsafe IMc3dThreadFeature* GetImpObj()
		{
			if (m_pClass == null)
			{
				// The handle is disposed at the end of the using block, so only the pointer value
				// copied into m_pClass survives.
				using (ThreadFeatureHandle handle = new ThreadFeatureHandle((IUnknown*)GetIntPtr()))
				{
					m_pClass = handle;
				}
			}
			return m_pClass;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bCallFromDispose)
		{
			// Clearing the cache before the base reset makes the next GetImpObj query the
			// interface again instead of using a stale pointer.
			m_pClass = null;
			base.mcs_reset(bCallFromDispose);
		}
	}
}
