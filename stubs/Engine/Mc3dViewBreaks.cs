// Stand-in for the modeller's drawing views as 012's 2D break uses them: a view's class id, the
// breaks and local cuts attached to it, and the 2D geometry of its projection; a sketch's curves.
// The modeller stand-in projects nothing, so a view has no geometry of its own to break.
// Compiled into the core.
using System;
using System.Collections.Generic;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
	public partial class DrawingView
	{
		/// <summary>The class id of drawing views.</summary>
		public static readonly Guid TypeID = new Guid("6D3C0A10-4E2B-4C51-9A37-2B1F0E8D7C02");

		public override Guid ClassID { get { return TypeID; } }

		/// <summary>The 2D breaks that cut the view.</summary>
		public McObjectId[] Attached2dBreaks
		{
			get { return ParamList<McObjectId>("Breaks2d").ToArray(); }
		}

		/// <summary>The local cuts (sketches) of the view.</summary>
		public McObjectId[] AttachedLocalCuts
		{
			get { return ParamList<McObjectId>("LocalCuts").ToArray(); }
		}

		public void Attach2dBreak(McObjectId breakId)
		{
			List<McObjectId> breaks = ParamList<McObjectId>("Breaks2d");
			if (!breakId.IsNull && !breaks.Contains(breakId))
				breaks.Add(breakId);
		}

		public void Detach2dBreak(McObjectId breakId)
		{
			ParamList<McObjectId>("Breaks2d").Remove(breakId);
		}

		/// <summary>
		/// The 2D geometry of the view's projection (with or without the breaks, of a level of
		/// detail): the modeller stand-in projects no 3D objects, so there is none.
		/// </summary>
		public List<EntityGeometry> GetViewGeometry(bool withBreaks, int detail)
		{
			return new List<EntityGeometry>();
		}
	}

	public partial class PlanarSketch
	{
		/// <summary>The curves of the sketch: the geometry of its objects.</summary>
		public List<EntityGeometry> GetGeometry(bool inSketchCoordinates)
		{
			List<EntityGeometry> geometry = new List<EntityGeometry>();
			foreach (McObjectId id in Objects)
			{
				DbGeometry curve = id.GetObject() as DbGeometry;
				if (curve == null || (object)curve.Geometry == null)
					continue;
				EntityGeometry item = new EntityGeometry(curve.Geometry);
				if (inSketchCoordinates)
					item.TransformBy(GetWorldToSketchTransform(false));
				geometry.Add(item);
			}
			return geometry;
		}
	}
}
