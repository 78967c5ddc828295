using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
	// The members of SolidBody that its callers use (008's parts, cuttings and joints) and that no
	// file holds: a body built feature by feature (extrusions of profiles, booleans with other
	// bodies, the features of other bodies appended), read back (empty or not, its features, its
	// box), moved and copied. The modeller behind it is the engine's (Pelvira.Engine.NativeSolidBody).
	public partial class SolidBody
	{
		internal Pelvira.Engine.NativeSolidBody Native = new Pelvira.Engine.NativeSolidBody();

		/// <summary>A new, empty body that keeps the history of its features.</summary>
		public SolidBody()
			: this(true)
		{
		}

		/// <summary>A new, empty body; with false it keeps no history of its features.</summary>
		public SolidBody(bool bHasHistory)
		{
			m_bHasHistory = bHasHistory;
		}

		/// <summary>True while the body has no material.</summary>
		public bool IsEmpty
		{
			get
			{
				Point3d min, max;
				return !Native.GetBox(out min, out max);
			}
		}

		public int NumberOfFeatures
		{
			get { return Native.Features.Count; }
		}

		/// <summary>The object that the next features are made for (a cutting tool marks its cut).</summary>
		public McObjectId NextFeatureID
		{
			get { return Native.NextOwner; }
			set { Native.NextOwner = value; }
		}

		/// <summary>The box of the body along the world axes; an invalid box for an empty body.</summary>
		public BoundBlock Bounds
		{
			get
			{
				Point3d min, max;
				return Native.GetBox(out min, out max) ? new BoundBlock(min, max) : new BoundBlock().Invalidate();
			}
		}

		/// <summary>
		/// Extrudes the closed profiles along a direction by a distance, joined to, intersected with
		/// or cut from the body. False when there is no profile or nothing to extrude.
		/// </summary>
		public virtual bool Extrude(ICollection<EntityGeometry> geomSet, Vector3d dir, double distance,
			BoolOperType operationType, double draftAngle)
		{
			if (geomSet == null || dir.Length == 0.0)
				return false;
			return Native.AddExtrusion(Operation(operationType), geomSet.Select(g => g.BndBlock), dir.GetNormal() * distance);
		}

		public bool Extrude(EntityGeometry geom, Vector3d dir, double distance, BoolOperType operationType, double draftAngle = 0.0)
		{
			return Extrude(new[] { geom }, dir, distance, operationType, draftAngle);
		}

		/// <summary>Joins, intersects or cuts another body with this one; false when the other body is empty.</summary>
		public bool BooleanOperation(SolidBody other, PartFeatureOperation operation)
		{
			Point3d min, max;
			if (other == null || !other.Native.GetBox(out min, out max))
				return false;
			Native.Add(operation, min, max);
			return true;
		}

		/// <summary>Appends the features of another body to this one (one feature of this body for each of the other).</summary>
		public bool AppendModelFrom(SolidBody other)
		{
			if (other == null || other.Native.Features.Count == 0)
				return false;
			Native.Features.AddRange(other.Native.Copy().Features);
			return true;
		}

		public void TransformBy(Matrix3d tfm)
		{
			Native.TransformBy(tfm);
		}

		public object Clone()
		{
			SolidBody clone = new SolidBody(m_bHasHistory);
			clone.Native = Native.Copy();
			return clone;
		}

		/// <summary>A copy of the body without its history: one feature holding the body as it is.</summary>
		public SolidBody CloneAndPurgeHistory()
		{
			SolidBody clone = new SolidBody(false);
			Point3d min, max;
			if (Native.GetBox(out min, out max))
				clone.Native.Add(PartFeatureOperation.NewBody, min, max);
			return clone;
		}

		/// <summary>The subentities of the given kind: the engine's bodies are not split into faces, edges and vertices.</summary>
		public virtual long[] GetSubentsByMask(EntityGeomType mask)
		{
			return new long[0];
		}

		/// <summary>The body shows no properties of its own: the engine's bodies have no parametric constructor.</summary>
		public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
		{
			exclusive = false;
			return new List<McDynamicProperty>();
		}

		public McDynamicProperty GetProperty(string name)
		{
			return null;
		}

		private static PartFeatureOperation Operation(BoolOperType type)
		{
			switch (type)
			{
				case BoolOperType.kIntersect:
					return PartFeatureOperation.Intersect;
				case BoolOperType.kCut:
					return PartFeatureOperation.Cut;
				default:
					return PartFeatureOperation.Join;
			}
		}
	}
}
