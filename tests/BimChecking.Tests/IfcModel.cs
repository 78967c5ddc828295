using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace BimChecking.Tests
{
	/// <summary>A small IFC model made for a test: boxes of IFC types with their property and quantity sets.</summary>
	internal sealed class IfcModel
	{
		private readonly List<string> records = new List<string>();
		private int next = 1;

		private int Add(string record)
		{
			records.Add("#" + ++next + "= " + record + ";");
			return next;
		}

		private static string Number(double value)
		{
			return value.ToString("0.0##", CultureInfo.InvariantCulture);
		}

		private static string List(IEnumerable<string> items)
		{
			return "(" + string.Join(",", items) + ")";
		}

		/// <summary>The GlobalId of the object with this IfcId.</summary>
		public static string GlobalId(int ifcId)
		{
			return "3vB2YO$MX4xv5uCqZZG" + ifcId.ToString("000");
		}

		/// <summary>A local placement at a point, relative to a parent placement (0: the world), turned a quarter about Z.</summary>
		public int Placement(double x, double y, double z, int parent = 0, bool turned = false)
		{
			int location = Add("IFCCARTESIANPOINT(" + List(new[] { x, y, z }.Select(Number)) + ")");
			string axes = turned ? ",#" + Add("IFCDIRECTION((0.,0.,1.))") + ",#" + Add("IFCDIRECTION((0.,1.,0.))") : ",$,$";
			int placement = Add("IFCAXIS2PLACEMENT3D(#" + location + axes + ")");
			return Add("IFCLOCALPLACEMENT(" + (parent == 0 ? "$" : "#" + parent) + ",#" + placement + ")");
		}

		/// <summary>
		/// An object of the type whose body is the box between the corners (as a triangulated face
		/// set, or a faceted brep), placed by the placement; gives its IfcId.
		/// </summary>
		public int Box(string type, double[] min, double[] max, bool brep = false, int placement = 0)
		{
			double[][] corners = Enumerable.Range(0, 8).Select(i => new[] { (i & 1) == 0 ? min[0] : max[0], (i & 2) == 0 ? min[1] : max[1], (i & 4) == 0 ? min[2] : max[2] }).ToArray();
			int[][] faces = { new[] { 0, 2, 3, 1 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 }, new[] { 2, 6, 7, 3 }, new[] { 0, 4, 6, 2 }, new[] { 1, 3, 7, 5 } };
			int body;
			if (brep)
			{
				int[] points = corners.Select(c => Add("IFCCARTESIANPOINT(" + List(c.Select(Number)) + ")")).ToArray();
				List<string> shellFaces = new List<string>();
				foreach (int[] face in faces)
				{
					int loop = Add("IFCPOLYLOOP(" + List(face.Select(i => "#" + points[i])) + ")");
					shellFaces.Add("#" + Add("IFCFACE((#" + Add("IFCFACEOUTERBOUND(#" + loop + ",.T.)") + "))"));
				}
				body = Add("IFCFACETEDBREP(#" + Add("IFCCLOSEDSHELL(" + List(shellFaces) + ")") + ")");
			}
			else
			{
				int points = Add("IFCCARTESIANPOINTLIST3D(" + List(corners.Select(c => List(c.Select(Number)))) + ")");
				IEnumerable<string> triangles = faces.SelectMany(f => new[] { List(new[] { f[0], f[1], f[2] }.Select(i => (i + 1).ToString())), List(new[] { f[0], f[2], f[3] }.Select(i => (i + 1).ToString())) });
				body = Add("IFCTRIANGULATEDFACESET(#" + points + ",$,.T.," + List(triangles) + ",$)");
			}
			int representation = Add("IFCSHAPEREPRESENTATION($,'Body','Tessellation',(#" + body + "))");
			int shape = Add("IFCPRODUCTDEFINITIONSHAPE($,$,(#" + representation + "))");
			int id = next + 1;
			Add(type + "('" + GlobalId(id) + "',$,'" + type + " " + id + "',$,$," + (placement == 0 ? "$" : "#" + placement) + ",#" + shape + ",$,$)");
			return id;
		}

		/// <summary>Gives objects a property set (IFCPROPERTYSET) or quantity set (IFCELEMENTQUANTITY) of the values' records.</summary>
		public void Set(string setType, string name, string[] values, params int[] objects)
		{
			List<string> references = values.Select(v => "#" + Add(v)).ToList();
			int set = Add(setType + "('" + GlobalId(next + 1) + "',$,'" + name + "',$," + (setType == "IFCPROPERTYSET" ? "" : "$,") + List(references) + ")");
			Add("IFCRELDEFINESBYPROPERTIES('" + GlobalId(next + 1) + "',$,$,$," + List(objects.Select(o => "#" + o)) + ",#" + set + ")");
		}

		public void Write(string path)
		{
			File.WriteAllText(path, "ISO-10303-21;\nHEADER;\nFILE_SCHEMA(('IFC4'));\nENDSEC;\nDATA;\n#1= IFCPROJECT('" + GlobalId(1)
				+ "',$,'Project',$,$,$,$,$,$);\n" + string.Join("\n", records) + "\nENDSEC;\nEND-ISO-10303-21;\n");
		}
	}
}
