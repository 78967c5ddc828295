using System.IO;
using System.Runtime.CompilerServices;
using Pelvira.Geometry;
using Pelvira.CustomObjectBase;
using McNet3dCmnObjects;
using Pelvira;
using Pelvira.Runtime;


namespace McKM
{
	public
	partial class KmFenceInst
	{


		public enum ViewType
		{ Top, Front, Left, Right, Back };



		/// <summary>
		/// Content of the leader label for the fence and its parts; each property offers only a
		/// subset, and the fence itself only None or Mark.
		/// </summary>
		public enum FenceMarkContentType
		{
			/// <summary>
			/// Нет выноски
			/// </summary>
			None,
			/// <summary>
			/// Группа позиции
			/// </summary>
			Position,
			/// <summary>
			/// Типоразмер
			/// </summary>
			DimensionType,
			/// <summary>
			/// Группа, типоразмер
			/// </summary>
			Position_DimType,
			/// <summary>
			/// Группа, Материал
			/// </summary>
			Position_Material,
			/// <summary>
			/// Типоразмер, Материал
			/// </summary>
			DimensionType_Material,
			/// <summary>
			/// Знак
			/// </summary>
			Mark,
			/// <summary>
			/// Знак, Группа
			/// </summary>
			Mark_Position,
			/// <summary>
			/// Знак, Группа, Типоразмер
			/// </summary>
			Mark_Position_DimType,
			/// <summary>
			/// Знак, Группа, Типоразмер, Материал
			/// </summary>
			Mark_Position_DimType_Material,
			/// <summary>
			/// Обозначение
			/// </summary>
			Projection
		}

		/// <summary>
		/// Stand orientation; the property panel shows it only when the current view is Top.
		/// </summary>
		public enum StandTypes { Perpendicular, Vertical }


		/// <summary>
		/// With Arbitrary in the Top view, the length L and count n become read-only.
		/// </summary>
		public enum DrawingMethods { Standard, Path, Arbitrary }
	}
}
