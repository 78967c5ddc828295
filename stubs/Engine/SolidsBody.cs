// Stand-in for the native 3D modeller behind Pelvira.Mc3D.SolidBody: a body is the list of the
// features that built it, in order. A feature is the box of what it adds, cuts or intersects
// (an extruded profile: the profile's box swept along the extrusion; a boolean with another body:
// that body's box), held as its eight corners so that the body can be moved. The body's box
// follows from its features: a join widens it, an intersection narrows it, a cut leaves it (a cut
// never makes a body larger). The faces and edges of a body are those of the boxes that add
// material (Mc3dServices.cs); no vertices, draft angles or exact shapes are made here. Compiled
// into the core.
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Geometry;
using Pelvira.Mc3D;

namespace Pelvira.Engine
{
	internal sealed class NativeSolidBody
	{
		/// <summary>A feature of a body: its operation, the corners of its box and the object it was made for.</summary>
		internal sealed class Feature
		{
			public PartFeatureOperation Operation;
			public Point3d[] Corners;
			public McObjectId Owner = McObjectId.Null;

			public Feature Copy()
			{
				return new Feature { Operation = Operation, Corners = (Point3d[])Corners.Clone(), Owner = Owner };
			}
		}

		public readonly List<Feature> Features = new List<Feature>();

		/// <summary>The features that add material (joins and new bodies), in order.</summary>
		public IEnumerable<Feature> Material
		{
			get { return Features.Where(f => f.Operation == PartFeatureOperation.Join || f.Operation == PartFeatureOperation.NewBody); }
		}

		/// <summary>The object that the next feature is made for.</summary>
		public McObjectId NextOwner = McObjectId.Null;

		/// <summary>Adds a feature whose box spans the given corners.</summary>
		public void Add(PartFeatureOperation operation, Point3d min, Point3d max)
		{
			Point3d[] corners = new Point3d[8];
			for (int i = 0; i < 8; i++)
				corners[i] = new Point3d((i & 1) != 0 ? max.X : min.X, (i & 2) != 0 ? max.Y : min.Y, (i & 4) != 0 ? max.Z : min.Z);
			Features.Add(new Feature { Operation = operation, Corners = corners, Owner = NextOwner });
		}

		/// <summary>The feature of a profile's box moved along a vector: the box of both ends.</summary>
		public bool AddExtrusion(PartFeatureOperation operation, IEnumerable<BoundBlock> profiles, Vector3d sweep)
		{
			List<Point3d> points = new List<Point3d>();
			foreach (BoundBlock box in profiles.Where(b => b.IsValid))
			{
				points.Add(box.GetMinimumPoint());
				points.Add(box.GetMaximumPoint());
			}
			if (points.Count == 0 || sweep.Length == 0.0)
				return false;
			points.AddRange(points.Select(p => p + sweep).ToList());
			Point3d min, max;
			Box(points, out min, out max);
			Add(operation, min, max);
			return true;
		}

		public void TransformBy(Matrix3d tfm)
		{
			foreach (Feature feature in Features)
				for (int i = 0; i < feature.Corners.Length; i++)
					feature.Corners[i] = feature.Corners[i].TransformBy(tfm);
		}

		/// <summary>The box of the body along the world axes; false when the body has no material.</summary>
		public bool GetBox(out Point3d min, out Point3d max)
		{
			bool any = false;
			min = max = Point3d.Origin;
			foreach (Feature feature in Features)
			{
				Point3d fMin, fMax;
				Box(feature.Corners, out fMin, out fMax);
				switch (feature.Operation)
				{
					case PartFeatureOperation.Join:
					case PartFeatureOperation.NewBody:
						if (any)
						{
							fMin = new Point3d(Math.Min(min.X, fMin.X), Math.Min(min.Y, fMin.Y), Math.Min(min.Z, fMin.Z));
							fMax = new Point3d(Math.Max(max.X, fMax.X), Math.Max(max.Y, fMax.Y), Math.Max(max.Z, fMax.Z));
						}
						min = fMin;
						max = fMax;
						any = true;
						break;
					case PartFeatureOperation.Intersect:
						min = new Point3d(Math.Max(min.X, fMin.X), Math.Max(min.Y, fMin.Y), Math.Max(min.Z, fMin.Z));
						max = new Point3d(Math.Min(max.X, fMax.X), Math.Min(max.Y, fMax.Y), Math.Min(max.Z, fMax.Z));
						any = any && min.X <= max.X && min.Y <= max.Y && min.Z <= max.Z;
						break;
				}
			}
			return any;
		}

		public NativeSolidBody Copy()
		{
			NativeSolidBody copy = new NativeSolidBody();
			copy.Features.AddRange(Features.Select(f => f.Copy()));
			return copy;
		}

		private static void Box(IEnumerable<Point3d> points, out Point3d min, out Point3d max)
		{
			min = new Point3d(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z));
			max = new Point3d(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z));
		}
	}
}
