using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
	/// <summary>
	/// Представляет твердотельный объект, определенный смоделированной геометриэ и параметрами,
	/// определяющтми топологию.
	/// </summary>
	/// <seealso cref="Pelvira.DatabaseServices.McObject"/>
	/// <seealso cref="System.ICloneable"/>
	/// <seealso cref="Pelvira.IMcDynamicProperties"/>
	public partial class SolidBody : McObject, IMcDynamicProperties, System.ICloneable
	{
		/// <summary>
		/// Backing field for HasHistory; the shown code only sets its default.
		/// </summary>
		internal bool m_bHasHistory = false;
		/// <summary>
		/// Возвращает True, если твердое тело имеет историю.
		/// </summary>
		public bool HasHistory
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_bHasHistory;
			}
		}

		#region ExtrusionMethods

		/// <summary>
		/// Shorthand for the five-argument overload with the last argument set to 0.0.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Extrude(ICollection<EntityGeometry> geomSet, Vector3d dir, double distance,
			BoolOperType operationType)
		{
			return Extrude(geomSet, dir, distance, operationType, 0.0);
		}

		#endregion

		#region GetSubEntsMethods

		/// <summary>
		/// Subentities are picked by geometry mask: faces by the surface types, edges by the curve
		/// types, vertices by the point type.
		/// </summary>
		public virtual long[] GetFaces()
		{
			return GetSubentsByMask(EntityGeomType.kSurfaceEntities);
		}

		public virtual long[] GetEdges()
		{
			return GetSubentsByMask(EntityGeomType.kCurveEntities);
		}

		public virtual long[] GetVertices()
		{
			return GetSubentsByMask(EntityGeomType.kPoint);
		}
		#endregion GetSubEntsMethods

		/// <summary>
		/// Flags values: FE (3) = Faces|Edges, and DetailedFE (7) = Faces|Edges|Detailed.
		/// </summary>
		[Flags()]
		public enum PreviewType
		{
			/// <summary>
			/// Показывать грани
			/// </summary>
			Faces = 1,
			/// <summary>
			/// резервировать
			/// </summary>
			Edges = 2,
			/// <summary>
			/// резервировать
			/// </summary>
			FE = 3,
			/// <summary>
			/// резервировать
			/// </summary>
			Detailed = 4,
			/// <summary>
			/// резервировать
			/// </summary>
			DetailedFE = 7,
		}
	}
}
