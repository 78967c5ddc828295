using System;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
	/// <summary>
	/// Represents an imported solid.
	/// </summary>
	/// <seealso cref="Pelvira.Mc3D.Mc3dSolid"/>
	public partial class Mc3dAlienSolid : Mc3dSolid
	{
		/// <summary>
		/// Представляет указатель на объект API ядра. Использовать <see cref="GetImpObj()">GetImpObj()</see>
		/// для получения прямого доступа к API объекта.
		/// </summary>
		[System.NonSerialized()]
		internal unsafe IMc3dAlienSolid *m_pClass;
		/// <summary>
		/// Hides Mc3dSolid.GetImpObj with its own field, so this class and its base keep separate
		/// cached pointers of different interface types.
		/// </summary>
		internal unsafe IMc3dAlienSolid* GetImpObj()
		{
			if (m_pClass == null)
			{
				using (Mc3dAlienSolidHandle handle = new Mc3dAlienSolidHandle((IUnknown*)GetIntPtr()))
				{
					m_pClass = handle;
				}
			}
			return m_pClass;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bCallFromDispose)
		{
			// Clears only this class's pointer; base.mcs_reset clears the Mc3dSolid one.
			m_pClass = null;
			base.mcs_reset(bCallFromDispose);
		}
	}
}
