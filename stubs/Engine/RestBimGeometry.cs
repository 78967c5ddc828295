// Stand-in for the engine's tessellation of IFC geometry and its reading of property values, part
// of the BIM access service (RestBimAccess.cs): the meshes that a product's representation holds
// as triangles (IfcTriangulatedFaceSet) or as planar faces (IfcFacetedBrep, each face's first
// bound, a polyloop, as a fan of triangles), placed by the product's local placements
// (IfcLocalPlacement with IfcAxis2Placement3D, relative to their parents); the values of
// single-value properties and of length, area and volume quantities (their names followed by
// the unit, as "GrossArea, м²"). Parametric shapes (extrusions, swept and CSG solids, mapped items
// ...) are not tessellated: they give no mesh. Compiled into the core.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvira.Engine
{
	internal static partial class NativeBimAccess
	{
		/// <summary>The name and value of a property or quantity record; false for other records.</summary>
		private static bool PropertyValue(Tuple<string, List<object>> record, out string name, out object value)
		{
			name = record.Item2[0] as string ?? "";
			value = null;
			string[] kinds = { "IFCQUANTITYLENGTH", "IFCQUANTITYAREA", "IFCQUANTITYVOLUME" };
			string[] units = { ", м", ", м²", ", м³" };
			int kind = Array.IndexOf(kinds, record.Item1);
			if (record.Item1 == "IFCPROPERTYSINGLEVALUE")
				value = record.Item2[2];
			else if (kind >= 0)
			{
				name += units[kind];
				value = record.Item2[3];
			}
			else
				return false;
			return true;
		}

		/// <summary>The record that a value refers to; null where it is no reference.</summary>
		private static Tuple<string, List<object>> Record(Dictionary<int, Tuple<string, List<object>>> records, object reference)
		{
			Tuple<string, List<object>> record;
			return reference is StepRef && records.TryGetValue(((StepRef)reference).Id, out record) ? record : null;
		}

		/// <summary>The meshes of a product's representation in world coordinates; none for other records.</summary>
		private static List<Tuple<double[], int[]>> Meshes(Dictionary<int, Tuple<string, List<object>>> records, List<object> product)
		{
			List<Tuple<double[], int[]>> meshes = new List<Tuple<double[], int[]>>();
			Tuple<string, List<object>> shape = product.Count > 6 ? Record(records, product[6]) : null;
			if (shape == null || shape.Item1 != "IFCPRODUCTDEFINITIONSHAPE")
				return meshes;
			double[] placement = Placement(records, product[5]);
			foreach (object representation in (List<object>)shape.Item2[2])
			{
				Tuple<string, List<object>> r = Record(records, representation);
				foreach (object item in r == null ? new List<object>() : (List<object>)r.Item2[3])
				{
					Tuple<string, List<object>> geometry = Record(records, item);
					List<List<object>> points = new List<List<object>>();
					List<int> triangles = new List<int>();
					if (geometry != null && geometry.Item1 == "IFCTRIANGULATEDFACESET")
					{
						points.AddRange(((List<object>)Record(records, geometry.Item2[0]).Item2[0]).Cast<List<object>>());
						foreach (List<object> triangle in ((List<object>)geometry.Item2[3]).Cast<List<object>>())
							triangles.AddRange(triangle.Select(i => Convert.ToInt32(i) - 1));
					}
					else if (geometry != null && geometry.Item1 == "IFCFACETEDBREP")
					{
						foreach (object face in (List<object>)Record(records, geometry.Item2[0]).Item2[0])
						{
							Tuple<string, List<object>> bound = Record(records, ((List<object>)Record(records, face).Item2[0])[0]);
							Tuple<string, List<object>> loop = Record(records, bound.Item2[0]);
							if (loop == null || loop.Item1 != "IFCPOLYLOOP")
								continue;
							int first = points.Count;
							foreach (object point in (List<object>)loop.Item2[0])
								points.Add((List<object>)Record(records, point).Item2[0]);
							for (int i = first + 1; i + 1 < points.Count; i++)
								triangles.AddRange(new[] { first, i, i + 1 });
						}
					}
					if (triangles.Count > 0)
						meshes.Add(Tuple.Create(points.SelectMany(p => Apply(placement, Coordinate(p, 0), Coordinate(p, 1), Coordinate(p, 2), true)).ToArray(), triangles.ToArray()));
				}
			}
			return meshes;
		}

		private static double Coordinate(List<object> point, int index)
		{
			return index < point.Count ? Convert.ToDouble(point[index]) : 0;
		}

		/// <summary>
		/// A placement as its origin and its X, Y and Z axes in world coordinates (12 numbers); the
		/// world's own where there is none.
		/// </summary>
		private static double[] Placement(Dictionary<int, Tuple<string, List<object>>> records, object reference)
		{
			double[] world = { 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 1 };
			Tuple<string, List<object>> local = Record(records, reference);
			Tuple<string, List<object>> axes = local != null && local.Item1 == "IFCLOCALPLACEMENT" ? Record(records, local.Item2[1]) : null;
			if (axes == null || axes.Item1 != "IFCAXIS2PLACEMENT3D")
				return world;
			double[] parent = Placement(records, local.Item2[0]);
			List<object> location = (List<object>)Record(records, axes.Item2[0]).Item2[0];
			double[] z = Direction(records, axes.Item2[1], 0, 0, 1);
			double[] x = Direction(records, axes.Item2[2], 1, 0, 0);
			// X is the reference direction made square to Z; Y = Z x X.
			double dot = x[0] * z[0] + x[1] * z[1] + x[2] * z[2];
			x = Unit(x[0] - dot * z[0], x[1] - dot * z[1], x[2] - dot * z[2]);
			double[] y = { z[1] * x[2] - z[2] * x[1], z[2] * x[0] - z[0] * x[2], z[0] * x[1] - z[1] * x[0] };
			return Apply(parent, Coordinate(location, 0), Coordinate(location, 1), Coordinate(location, 2), true)
				.Concat(Apply(parent, x[0], x[1], x[2], false)).Concat(Apply(parent, y[0], y[1], y[2], false)).Concat(Apply(parent, z[0], z[1], z[2], false)).ToArray();
		}

		private static double[] Direction(Dictionary<int, Tuple<string, List<object>>> records, object reference, double x, double y, double z)
		{
			Tuple<string, List<object>> direction = Record(records, reference);
			if (direction == null)
				return Unit(x, y, z);
			List<object> ratios = (List<object>)direction.Item2[0];
			return Unit(Coordinate(ratios, 0), Coordinate(ratios, 1), Coordinate(ratios, 2));
		}

		private static double[] Unit(double x, double y, double z)
		{
			double length = Math.Sqrt(x * x + y * y + z * z);
			return new[] { x / length, y / length, z / length };
		}

		/// <summary>A point (with the placement's origin) or a direction in the placement's world coordinates.</summary>
		private static double[] Apply(double[] placement, double x, double y, double z, bool point)
		{
			double[] result = new double[3];
			for (int i = 0; i < 3; i++)
				result[i] = (point ? placement[i] : 0) + x * placement[3 + i] + y * placement[6 + i] + z * placement[9 + i];
			return result;
		}
	}
}
