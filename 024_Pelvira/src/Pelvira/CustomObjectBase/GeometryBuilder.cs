/*
 * Gets the native IMcGeometryBuilder pointer for this object on first use and caches it, and drops
 * the cache on reset. It also adds two DrawLine overloads that fill in default arguments.
 */
using System;
using System.ComponentModel;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.CustomObjectBase;
using Pelvira.CustomObjectBase.Serialization;
using Pelvira;


using System.Runtime.InteropServices.ComTypes;
using Pelvira.Graphics;
using Pelvira.Runtime;
using System.Drawing;

namespace Pelvira.CustomObjectBase
{
	public partial class GeometryBuilder : McObject
	{
		#region Переадресация методов
		[NonSerialized]
		internal unsafe IMcGeometryBuilder* m_pClass;
		internal unsafe IMcGeometryBuilder* GetImpObj()
		{
			if (m_pClass != null)
				return m_pClass;
			// GetIntPtr's interface pointer is wrapped for the cast. The wrapper is disposed at
			// the end of the block, but the pointer value copied into m_pClass stays cached.
			using (global::ComPointerWrapper tmp = new global::ComPointerWrapper((IUnknown*)GetIntPtr()))
			{
				m_pClass = (IMcGeometryBuilder *)tmp;
			}
			return m_pClass;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override unsafe void mcs_reset(bool bCallFromDispose)
		{
			// The cache is cleared so the next GetImpObj call fetches the pointer again.
			m_pClass = null;
            base.mcs_reset(bCallFromDispose);
		}

		#endregion

		
		#region Прибавки к строению IMcGeometryBuilder

		public void DrawLine(Point3d start, Point3d end, double globalWidth)
		{
            // Passes -1 as the fourth argument.
            DrawLine(start, end, globalWidth, -1);
		}

		public void DrawLine(Point3d start, Point3d end)
		{
            // Uses width 0 and -1 as the fourth argument.
            DrawLine(start, end, 0, -1);
		}
		
		#endregion

	}

}
