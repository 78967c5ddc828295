using System;
using System.IO;
using System.Linq;
using LorreVan.Architecture;
using Pelvira.Geometry;
using Xbim.Common.Step21;

namespace LorreVan.Tests
{
	/// <summary>The program's data folder (019_Pelvira/Data), the model of a storey and the files the tests write.</summary>
	internal static class Data
	{
		internal static readonly string Repository = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Data).Assembly.Location), ".."));

		/// <summary>The program finds its data one folder above its main assembly's, in Data.</summary>
		internal static void Init()
		{
			AppDomain.CurrentDomain.SetData("MCS_MAIN_ASSEMBLY_PATH", Path.Combine(Repository, "019_Pelvira", "Bins").Replace('/', '\\'));
		}

		/// <summary>
		/// A model of a storey with walls, an opening and a space, with materials and properties.
		/// </summary>
		internal static Model BuildStorey(out LineWall wall)
		{
			var model = new Model(XbimSchemaVersion.Ifc2X3);
			var project = new Project(model, "House");
			var storey = project.CreateBuilding().CreateStorey();
			storey.Name = "Ground floor";
			var brick = new Material(model, "Brick");
			var plaster = new Material(model, "Plaster");
			var layers = new MaterialLayerSet(model, new[] { new MaterialLayer(240, brick), new MaterialLayer(20, plaster) }, "Wall 260");
			wall = new LineWall(storey, layers, 3000, new Point3d(0, 0, 0), new Point3d(6000, 0, 0), MaterialJustify.Center);
			new LineWall(storey, layers, 3000, new Point3d(6000, 0, 0), new Point3d(6000, 4000, 0), MaterialJustify.Center);
			new Opening(model, wall, 900, 2100, 1500);
			var footprint = new Contour(new Polyline3d(new[] { new Point3d(0, 0, 0), new Point3d(6000, 0, 0), new Point3d(6000, 4000, 0), new Point3d(0, 4000, 0), new Point3d(0, 0, 0) }.ToList()));
			var space = new Space(storey, 2700, footprint, new Internal.Location(), "101", "Living room");
			space.SetSingleValueProperty("Pset_Finishes", "FloorFinish", "Oak");
			wall.SetSingleValueProperty("Pset_WallCommon", "FireRating", "REI 60");
			return model;
		}

		internal static string TempFile(string name)
		{
			var dir = Path.Combine(Path.GetTempPath(), "lorrevan-tests");
			Directory.CreateDirectory(dir);
			return Path.Combine(dir, name);
		}

		/// <summary>The data section of an IFC file.</summary>
		internal static string Body(string file)
		{
			var text = File.ReadAllText(file);
			return text.Substring(text.IndexOf("DATA;", StringComparison.Ordinal));
		}
	}
}
