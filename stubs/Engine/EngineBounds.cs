// Stand-in for the engine's bounds of its own objects (McDbEntity.BoundingBox of the architecture
// objects and of parametric objects): the box of the geometry that the engine holds for each, a
// wall's outline, a column's section, a room's contours, the insertion point of any other
// architecture object, a parametric object's origin; none for the others; and the box of a 3D
// object's solid body (the modeller's boxes). Compiled into the core.
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Objects;
using Pelvira.Symbols;

namespace Pelvira.Engine
{
	internal static class EngineBounds
	{
		internal static BoundBlock Of(McEntity entity)
		{
			List<Polyline3d> outlines = new List<Polyline3d>();
			if (entity is McPTWall)
				outlines = ((McPTWall)entity).GetConnectedContour();
			else if (entity is McPTColumn)
				outlines = ((McPTColumn)entity).GetContours();
			else if (entity is McSquare)
				((McSquare)entity).Loops.ForEach(loop => outlines.Add(loop.External));
			BoundBlock bound = null;
			foreach (Polyline3d outline in outlines)
				bound = (object)bound == null ? outline.boundBlock() : bound.MergeWith(outline.boundBlock());
			if ((object)bound != null)
				return bound;
			if (entity is McPtObject)
				return new EntityGeometry(((McPtObject)entity).InsertPoint).BndBlock;
			if (entity is McParametricObject)
				return new EntityGeometry(((McParametricObject)entity).Origin).BndBlock;
			return null;
		}

		/// <summary>The box of the solid body of an object (I3dQueryable), null when it has none.</summary>
		internal static BoundBlock OfBody(McObjectId id)
		{
			Point3d[] corners = NativeFaces.Boxes(id).SelectMany(box => box).ToArray();
			return corners.Length == 0 ? null : BoundBlock.Merge(corners, true);
		}
	}
}
