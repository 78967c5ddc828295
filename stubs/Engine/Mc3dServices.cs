// Stand-in for the modeller's and the host's queries behind Pelvira.Mc3D.Service: the objects
// bound to faces, edges and vertices of solids (the modeller stand-in makes no faces, edges or
// vertices, so there are none) and the sketch that the host edits (the console host has no sketch
// edit mode, so none is edited); and the native mechanical wizard behind MechWizardHandle (opaque).
// Compiled into the core.
using System.Collections.Generic;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

internal struct IMechWizard { }

internal unsafe partial class MechWizardHandle
{
	private void ReleaseHandle() { Pointer = null; }
}

namespace Pelvira.Mc3D
{
	public partial class Service
	{
		/// <summary>A copy of the geometry of an object bound to a face, edge or vertex: there are none here.</summary>
		public static EntityGeometry GetFEVGeometry(McObjectId idFEV, FEVGeometryQueryMode mode)
		{
			return null;
		}

		/// <summary>The objects bound to faces, edges or vertices of the solid: there are none here.</summary>
		public static List<McObjectId> GetLinkedFEVsToObject(McObjectId idSolidOrFEV, EntityGeomType filter, bool bAll)
		{
			return new List<McObjectId>();
		}

		/// <summary>The sketch that the host edits in the document (the active one for null).</summary>
		public static PlanarSketch GetActiveEditSketch(McDocument document)
		{
			return GetActiveEditSketchID(document).GetObjectOfType<PlanarSketch>();
		}

		public static McObjectId GetActiveEditSketchID(McDocument document)
		{
			return McObjectId.Null;
		}
	}
}
