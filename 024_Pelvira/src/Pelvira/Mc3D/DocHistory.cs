using System;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
	/// <summary>
	/// Объект, отвечающий за работу с элементами истории построений.
	/// Используется при работе с очередью элементов, которые требуется перестроить.
	/// </summary>
	/// <seealso cref="Pelvira.DatabaseServices.McObject"/>
	public class DocHistory : McObject
	{
		/// <summary>
		/// Представляет указатель на объект API ядра. Использовать <see cref="GetImpObj()">GetImpObj()</see>
		/// для получения прямого доступа к API объекта.
		/// </summary>
		[System.NonSerialized()]
		internal unsafe IMc3dDocHistory *m_pClass;
		/// <summary>
		/// Resolves the history interface once and caches it until mcs_reset clears it.
		/// </summary>
		internal unsafe IMc3dDocHistory* GetImpObj()
		{
			if (m_pClass == null)
			{
				using (DocHistoryHandle handle = new DocHistoryHandle((IUnknown*)GetIntPtr()))
				{
					m_pClass = handle;
				}
			}
			return m_pClass;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bCallFromDispose)
		{
			m_pClass = null;
			base.mcs_reset(bCallFromDispose);
		}
	}
}
