using System;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
	/// <summary>
	/// Представляет объект задания ограничений.
	/// </summary>
	/// <seealso cref="Pelvira.DatabaseServices.McObject"/>
	public partial class Mc3dConstraint : McObject
	{

		/// <summary>
		/// Представляет указатель на объект API ядра. Использовать <see cref="GetImpObj()">GetImpObj()</see>
		/// для получения прямого доступа к API объекта.
		/// </summary>
		[System.NonSerialized()]
		internal unsafe IMc3dConstraint *m_pClass;
		/// <summary>
		/// Resolves the constraint interface once and caches it until mcs_reset clears it.
		/// </summary>
		internal unsafe IMc3dConstraint* GetImpObj()
		{
			if (m_pClass == null)
			{
				using (Mc3dConstraintHandle handle = new Mc3dConstraintHandle((IUnknown*)GetIntPtr()))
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
	}
}
