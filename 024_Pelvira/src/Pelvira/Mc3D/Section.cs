using System;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
	/// <summary>
	/// Представляет геометрический объект, определяющий геометрию подвида. 
	/// Подвид - это геометрический объект, который можно анализировать и создавать чертеж,
	/// центрированный на одной из трёх главных плоскостей.
	/// </summary>
	/// <seealso cref="Pelvira.Mc3D.HistoryItem"/>
	public class Section : HistoryItem
	{
		/// <summary>
		/// The values are powers of two except Undefined (0).
		/// </summary>
		public enum StateType
		{
			Undefined = 0,
			Plane = 1,
			Boundary = 2,
			Volume = 4
		};

		/// <summary>
		/// Представляет указатель на объект API ядра. Использовать <see cref="GetImpObj()">GetImpObj()</see>
		/// для получения прямого доступа к API объекта.
		/// </summary>
		[System.NonSerialized()]
		internal unsafe IMc3dSection *m_pClass;
		/// <summary>
		/// Resolves the section interface once and caches it until mcs_reset clears it.
		/// </summary>
		internal unsafe IMc3dSection* GetImpObj()
		{
			if (m_pClass == null)
			{
				using (SectionHandle handle = new SectionHandle((IUnknown*)GetIntPtr()))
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
