using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Pelvira.Engine;
using Pelvira.Geometry;
using Pelvira.Graphics;

namespace Pelvira.Mc3D
{
	// What 008 asks of a body besides its features: the colours of its faces and edges (of the body
	// and of each feature), the object it belongs to, the numbers, user ids and indices of its
	// features (a feature's code is its place among the body's features), its preview, profiles
	// extruded along a path or lofted, the body cut by a plane and offset. The modeller's bodies are
	// boxes (Pelvira.Engine.NativeSolidBody): a slice, an offset, a sweep and a loft give their boxes.
	public partial class SolidBody
	{
		public Color FacesColor { get; set; } = Constants.Colors.ByObject;

		public Color EdgesColor { get; set; } = Constants.Colors.ByObject;

		/// <summary>The number that the next features are counted from (a cutting numbers its features).</summary>
		public int NextFeatureIdx { get; set; }

		/// <summary>Makes the body the body of an object: its features and the next ones are made for it.</summary>
		public void SetID(McObjectId id)
		{
			Native.NextOwner = id;
			foreach (NativeSolidBody.Feature feature in Native.Features)
				feature.Owner = id;
		}

		/// <summary>The code of a feature: its place among the features.</summary>
		public int GetFeatureCode(int index, bool ofBody)
		{
			return index;
		}

		/// <summary>A feature's user id, index and colours: the modeller's boxes keep none of them.</summary>
		public void SetFeatureUserId(int code, Guid id)
		{
		}

		public void SetFeatureUserIdx(int code, int index)
		{
		}

		public void SetFeatureFacesColor(Color color, int code)
		{
		}

		public void SetFeatureEdgesColor(Color color, int code)
		{
		}

		/// <summary>The preview of the body: a 3D image of its box in the body's colours; none for an empty body.</summary>
		public McCxImage GetModelPreview(PreviewType type, double tolerance = -1)
		{
			McCxImage preview = new McCxImage();
			Point3d min, max;
			if (Native.GetBox(out min, out max))
			{
				Image3d image = Image3d.OfBox(min, max);
				image.FacesSimpleColor = FacesColor;
				image.EdgesColor = EdgesColor;
				preview.Add3dImages(new[] { image });
			}
			return preview;
		}

		/// <summary>Sweeps the profiles along a path, joined to, intersected with or cut from the body.</summary>
		public bool ExtrudeAlongPath(ICollection<EntityGeometry> profiles, Curve3d path, BoolOperType operationType)
		{
			if (profiles == null || path == null)
				return false;
			Point3d start = path.StartPoint;
			List<Point3d> points = new List<Point3d>();
			Point3d[] pathCorners = path.OrthoBoundBlock().GetCorners();
			foreach (EntityGeometry profile in profiles)
			{
				BoundBlock box = profile.BndBlock;
				if (!box.IsValid)
					continue;
				foreach (Point3d corner in box.GetCorners())
					foreach (Point3d p in pathCorners)
						points.Add(corner + (p - start));
			}
			return AddBox(Operation(operationType), points);
		}

		public bool ExtrudeAlongPath(ICollection<EntityGeometry> profiles, EntityGeometry path, BoolOperType operationType)
		{
			return path != null && ExtrudeAlongPath(profiles, path.AsCurve(), operationType);
		}

		/// <summary>Joins the body that passes through the sections (along the path and the guides).</summary>
		public bool Loft(ICollection<EntityGeometry> sections, EntityGeometry path, ICollection<EntityGeometry> guides)
		{
			List<Point3d> points = new List<Point3d>();
			foreach (EntityGeometry g in (sections ?? new EntityGeometry[0]).Concat(guides ?? new EntityGeometry[0]).Concat(path == null ? new EntityGeometry[0] : new[] { path }))
				if (g != null && g.BndBlock.IsValid)
					points.AddRange(g.BndBlock.GetCorners());
			return AddBox(PartFeatureOperation.Join, points);
		}

		/// <summary>Keeps the part of the body on one side of the plane: where its normal points, or (false) the other side.</summary>
		public bool SliceByPlane(Plane3d plane, bool keepNormalSide)
		{
			Point3d min, max;
			if (plane == null || !Native.GetBox(out min, out max))
				return false;
			Point3d[] corners = new BoundBlock(min, max).GetCorners();
			Func<Point3d, double> side = p => keepNormalSide ? plane.SignedDistanceTo(p) : -plane.SignedDistanceTo(p);
			List<Point3d> kept = corners.Where(p => side(p) >= 0).ToList();
			for (int i = 0; i < 8; i++)
				for (int bit = 1; bit < 8; bit <<= 1)
				{
					int j = i | bit;
					double di = side(corners[i]), dj = side(corners[j]);
					if (j != i && (di < 0) != (dj < 0))
						kept.Add(corners[i] + (corners[j] - corners[i]) * (di / (di - dj)));
				}
			if (kept.Count == 0)
				return false;
			return AddBox(PartFeatureOperation.Intersect, kept);
		}

		/// <summary>Moves the surface of the body outward (inward for a negative distance).</summary>
		public bool Offset(double distance)
		{
			Point3d min, max;
			if (!Native.GetBox(out min, out max))
				return false;
			Vector3d d = new Vector3d(distance, distance, distance);
			Native.Features.Clear();
			Native.Add(PartFeatureOperation.NewBody, min - d, max + d);
			return true;
		}

		/// <summary>The geometry of a subentity: the engine's bodies have no faces, edges or vertices.</summary>
		public EntityGeometry GetSubentGeometry(long subentId)
		{
			return null;
		}

		private bool AddBox(PartFeatureOperation operation, List<Point3d> points)
		{
			if (points.Count == 0)
				return false;
			Native.Add(operation, new Point3d(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
				new Point3d(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z)));
			return true;
		}
	}
}
