using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Symbols;

namespace McKM
{
	// ЭКЗЕМПЛЯР ЭЛЕМЕНТА ТИПА "СТЕРЖЕНЬ"
	//*****************************************************************
	public partial class RfBarInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
	{
		public enum BarPlaceMode
		{
			Common,
			Section,
			Clamp,
			Pin,
			Staple
		}

		public enum ViewType
		{
			Line,
			Fill,
			AxisContour,
			Sketch,
			SimpleContour,
			Hatch,
			// a bar in section, a bar in axonometry, bars of different views (of a zone)
			CircleAndCross,
			Axonometric,
			Mixed
		}

		public enum NodeBendMode
		{
			Rounding,
			Offset
		}

		/// <summary>
		/// The M-prefixed values are the mirrored counterparts of the plain angles; None means no
		/// standard angle is set.
		/// </summary>
		public enum StandardAnkerAngle
		{
			None,
			r45,
			r90,
			r135,
			r180,
			rM45,
			rM90,
			rM135,
			rM180
		}
	}
}
