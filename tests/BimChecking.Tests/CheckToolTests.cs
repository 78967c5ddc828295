using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelvira.BimAccess;
using Pelvira.Engine;
using Xunit;

namespace BimChecking.Tests
{
	/// <summary>The model check of 022, loaded by the host stand-in and run through the host's BIM access.</summary>
	[Collection("host")]
	public class CheckToolTests
	{
		internal static readonly string Bin = Path.GetDirectoryName(typeof(CheckToolTests).Assembly.Location);

		private static readonly double[] Origin = { 0, 0, 0 };

		/// <summary>
		/// Checks the model (all its objects, or those of the query) against the rules through the
		/// host's BIM access, the check tool loaded as the host loads it; null where it gives no report.
		/// </summary>
		private static JObject Check(IfcModel model, object[] rules, object query = null)
		{
			NativeHost.Start();
			NativeHost.LoadPlugin(Path.Combine(Bin, "McBimChecking.dll"));
			string path = Path.Combine(Path.GetTempPath(), "bimcheck-" + Guid.NewGuid() + ".ifc");
			model.Write(path);
			try
			{
				JObject models = JObject.FromObject(query ?? new { });
				models["filepath"] = path;
				string report = McDynamicBimAccess.GetAccess().CheckModel(new JObject { ["models"] = new JArray(models) }.ToString(), JsonConvert.SerializeObject(new { rules }));
				return report.Length == 0 ? null : JObject.Parse(report);
			}
			finally
			{
				File.Delete(path);
			}
		}

		/// <summary>A rule over the objects of the left and right types, with its parameters in order.</summary>
		internal static object Rule(string name, string type, string[] left, string[] right, params string[] parameters)
		{
			return new { Name = name, Type = type, ObjectIfcTypesLeft = left ?? new string[0], ObjectIfcTypesRight = right ?? new string[0],
				Parameters = parameters.Select(v => new { Name = "parameter", DataType = "string", Value = v }) };
		}

		/// <summary>The entries of the checks of a rule, each "output:left ids:right ids" (IfcIds).</summary>
		internal static List<string> Entries(JObject report, string rule)
		{
			Func<JToken, string> ids = objects => string.Join(",", objects.Select(g => int.Parse(((string)g).Substring(19))));
			return report["Checks"].Where(c => (string)c["Name"] == rule).SelectMany(c => c["Entries"])
				.Select(e => (string)e["Output"] + ":" + ids(e["LeftObjects"]) + ":" + ids(e["RightObjects"])).ToList();
		}

		/// <summary>Three walls: the second 4 from the first, the third 4.5 from it and overlapping the second.</summary>
		private static void Walls(IfcModel model, out int first, out int second, out int third)
		{
			first = model.Box("IFCWALL", Origin, At(10, 1, 3));
			second = model.Box("IFCWALL", At(0, 5, 0), At(10, 6, 3));
			third = model.Box("IFCWALL", At(0, 5.5, 0), At(10, 7, 3));
		}

		private static double[] At(double x, double y, double z)
		{
			return new[] { x, y, z };
		}

		/// <summary>The host hands the check to the tool it loaded, which reports on each rule; it gives the tool's rules template.</summary>
		[Fact]
		public void HostChecksAModelThroughTheLoadedTool()
		{
			IfcModel model = new IfcModel();
			model.Box("IFCWALL", Origin, At(10, 1, 3));
			model.Box("IFCWALL", At(0, 5, 0), At(10, 6, 3));
			JObject report = Check(model, new[] { Rule("walls", "ObjectsCountInGroup", new[] { "IfcWall" }, null) });
			Assert.Equal(new[] { "2::" }, Entries(report, "walls"));
			Assert.Contains("\"SysName\": \"ObjectsDuplicate\"", McDynamicBimAccess.GetAccess().GetIfcCheckingRulesTemplate());
		}

		/// <summary>Sums of a named attribute and of the area quantities of a group, and the count of its objects.</summary>
		[Fact]
		public void SumsAndCountsOfAGroup()
		{
			IfcModel model = new IfcModel();
			int first = model.Box("IFCWALL", Origin, At(10, 1, 3));
			int second = model.Box("IFCWALL", At(0, 5, 0), At(10, 6, 3));
			int slab = model.Box("IFCSLAB", At(0, 0, 3), At(10, 6, 3.2));
			int space = model.Box("IFCSPACE", Origin, At(10, 6, 3));
			model.Set("IFCPROPERTYSET", "Pset_WallCommon", new[] { "IFCPROPERTYSINGLEVALUE('Width',$,IFCLENGTHMEASURE(250.),$)" }, first, second);
			model.Set("IFCELEMENTQUANTITY", "BaseQuantities", new[] { "IFCQUANTITYAREA('GrossArea',$,$,60.,$)" }, slab);
			model.Set("IFCELEMENTQUANTITY", "BaseQuantities", new[] { "IFCQUANTITYAREA('GrossFloorArea',$,$,20.5,$)" }, space);
			JObject report = Check(model, new[]
			{
				Rule("width", "AttributeSumOfGoup", new[] { "IfcWall" }, null, "Pset_WallCommon.Width"),
				Rule("area", "AreaAttributeSumOfGoup", null, null),
				Rule("count", "ObjectsCountInGroup", new[] { "IfcSlab", "IfcSpace" }, null),
			});
			Assert.Equal(new[] { $"500:{first},{second}:" }, Entries(report, "width"));
			Assert.Equal("80.5", Entries(report, "area").Single().Split(':')[0]);
			Assert.Equal(new[] { "2::" }, Entries(report, "count"));
		}

		/// <summary>A numeric attribute's value lists the objects that meet the compare mode (its number); an unknown mode makes no check.</summary>
		[Fact]
		public void NumericAttributeValuesMatchTheirCompareMode()
		{
			IfcModel model = new IfcModel();
			int[] walls = new[] { 100, 250, 400 }.Select(width =>
			{
				int wall = model.Box("IFCWALL", At(0, width, 0), At(10, width + 1, 3));
				model.Set("IFCPROPERTYSET", "Pset_WallCommon", new[] { $"IFCPROPERTYSINGLEVALUE('Width',$,IFCLENGTHMEASURE({width}.),$)" }, wall);
				return wall;
			}).ToArray();
			Func<string, string, string, object> rule = (mode, left, right) => Rule(mode, "ValueOfNumericAttribute", new[] { "IfcWall" }, null, "Pset_WallCommon.Width", mode, left, right, "0");
			JObject report = Check(model, new[] { rule("0", "250", "0"), rule("2", "250", "0"), rule("5", "100", "400"), rule("6", "100", "400"), rule("9", "0", "0") });
			Assert.Equal(new[] { $":{walls[1]}:" }, Entries(report, "0"));
			Assert.Equivalent(new[] { $":{walls[0]}:", $":{walls[1]}:" }, Entries(report, "2"), true);
			Assert.Equal(new[] { $":{walls[1]}:" }, Entries(report, "5"));
			Assert.Equal(3, Entries(report, "6").Count);
			Assert.DoesNotContain(report["Checks"], c => (string)c["Name"] == "9");
		}

		/// <summary>A string attribute's value lists the objects whose value matches the pattern, in case or not.</summary>
		[Fact]
		public void StringAttributeValuesMatchTheirPatternInCaseOrNot()
		{
			IfcModel model = new IfcModel();
			int[] walls = new[] { "EI 60", "ei 30", "REI 90" }.Select(rating =>
			{
				int wall = model.Box("IFCWALL", Origin, At(1, 1, 1));
				model.Set("IFCPROPERTYSET", "Pset_WallCommon", new[] { $"IFCPROPERTYSINGLEVALUE('FireRating',$,IFCLABEL('{rating}'),$)" }, wall);
				return wall;
			}).ToArray();
			JObject report = Check(model, new[]
			{
				Rule("case", "ValueOfStringAttribute", null, null, "Pset_WallCommon.FireRating", "^EI", "true"),
				Rule("any case", "ValueOfStringAttribute", null, null, "Pset_WallCommon.FireRating", "^EI", "false"),
			});
			Assert.Equal(new[] { $":{walls[0]}:" }, Entries(report, "case"));
			Assert.Equivalent(new[] { $":{walls[0]}:", $":{walls[1]}:" }, Entries(report, "any case"), true);
		}

		/// <summary>
		/// Objects of one type with the same box are duplicates, whatever the body (a faceted brep, a
		/// triangulated face set) and however it is placed (placements relative to others, turned).
		/// </summary>
		[Fact]
		public void DuplicatesAreObjectsOfOneTypeWithTheSameBox()
		{
			IfcModel model = new IfcModel();
			int world = model.Box("IFCWALL", At(-1, 0, 10), At(0, 2, 11), brep: true);
			int placed = model.Box("IFCWALL", Origin, At(2, 1, 1), placement: model.Placement(0, 0, 0, model.Placement(0, 0, 10), turned: true));
			model.Box("IFCSLAB", At(-1, 0, 10), At(0, 2, 11));
			model.Box("IFCWALL", At(-1, 0, 10), At(0, 2, 12));
			JObject report = Check(model, new[] { Rule("duplicates", "ObjectsDuplicate", null, null) });
			Assert.Equal(new[] { $":{world}:{placed}" }, Entries(report, "duplicates"));
		}

		/// <summary>
		/// A pair whose boxes are apart is too near or too far by the distance of the boxes; the
		/// distance of overlapping boxes' bodies is the kernel's, which is not enabled.
		/// </summary>
		[Fact]
		public void DistancesOfBoxesApartNeedNoKernel()
		{
			IfcModel model = new IfcModel();
			int first, second, third;
			Walls(model, out first, out second, out third);
			string[] walls = { "IfcWall" };
			JObject report = Check(model, new[] { Rule("min", "MinDistance", walls, walls, "5"), Rule("max", "MaxDistance", walls, walls, "4.2") });
			Assert.Equivalent(new[] { $"5:{first}:{second}", $"5:{first}:{third}" }, Entries(report, "min"), true);
			Assert.Equal(new[] { $"4.2:{first}:{third}" }, Entries(report, "max"));
		}

		/// <summary>On a machine whose numbers have a decimal comma, a rule's distance written with a dot is read as written.</summary>
		[Fact]
		public void ADistanceWithADotIsReadAsWrittenWhereTheCultureHasADecimalComma()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				IfcModel model = new IfcModel();
				int first, second, third;
				Walls(model, out first, out second, out third);
				string[] walls = { "IfcWall" };
				JObject report = Check(model, new[] { Rule("max", "MaxDistance", walls, walls, "4.2") });
				Assert.Equal(new[] { $":{first}:{third}" }, Entries(report, "max").Select(e => e.Substring(e.IndexOf(':'))));
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		/// <summary>
		/// The kernel's licence is never enabled: collisions, inclusions and projections give the
		/// kernel's "not enabled" result (no findings, an undecided inclusion), and a projection
		/// along no direction includes nothing.
		/// </summary>
		[Fact]
		public void KernelSolversAreNotEnabled()
		{
			IfcModel model = new IfcModel();
			int wall = model.Box("IFCWALL", Origin, At(10, 1, 3));
			int slab = model.Box("IFCSLAB", At(-1, -1, 2), At(11, 2, 4));
			string[] walls = { "IfcWall" }, slabs = { "IfcSlab" };
			JObject report = Check(model, new[]
			{
				Rule("intersection", "ObjectsIntersection", walls, slabs),
				Rule("inclusion", "ObjectsFullInclusion", slabs, walls),
				Rule("volume", "ObjectsInclusionInVolume", slabs, walls),
				Rule("projections", "ObjectProjectionsIntersection", walls, slabs, "0", "0", "-1"),
				Rule("projection inclusion", "ObjectProjectionFullInclusionInObjectProjection", slabs, walls, "0", "0", "0"),
			});
			Assert.Equal(2, report["Checks"].Count(c => (string)c["Name"] == "intersection"));
			Assert.Empty(Entries(report, "intersection"));
			Assert.Equal(new[] { $":{slab}:{wall}" }, Entries(report, "inclusion"));
			Assert.Empty(Entries(report, "volume"));
			Assert.Empty(Entries(report, "projections"));
			Assert.Equal(new[] { "False::" }, Entries(report, "projection inclusion"));
		}

		/// <summary>
		/// The model query takes the objects of its types; a rule's objects are its ids where it names
		/// ids on both sides, else those of its types, else all.
		/// </summary>
		[Fact]
		public void TheModelQueryAndTheRuleNameTheObjects()
		{
			IfcModel model = new IfcModel();
			int first, second, third;
			Walls(model, out first, out second, out third);
			model.Box("IFCSLAB", At(0, 0, 3), At(10, 6, 3.2));
			JObject byIds = JObject.FromObject(Rule("ids", "MinDistance", new[] { "IfcWall" }, new[] { "IfcWall" }, "5"));
			byIds["ObjectIdsLeft"] = new JObject { ["model"] = new JArray(first) };
			byIds["ObjectIdsRight"] = new JObject { ["model"] = new JArray(second, 999) };
			Assert.Equal(new[] { $"5:{first}:{second}" }, Entries(Check(model, new object[] { byIds }), "ids"));
			Assert.Equal(new[] { "4::" }, Entries(Check(model, new[] { Rule("all", "ObjectsCountInGroup", null, null) }), "all"));
			Assert.Equal(new[] { "1::" }, Entries(Check(model, new[] { Rule("all", "ObjectsCountInGroup", null, null) }, new { IfcTypes = new[] { "IfcSlab" } }), "all"));
		}

		/// <summary>A model without objects, or a rule parameter that is no number, gives no report.</summary>
		[Fact]
		public void NoObjectsOrABadParameterGiveNoReport()
		{
			IfcModel model = new IfcModel();
			model.Box("IFCWALL", Origin, At(10, 1, 3));
			Assert.NotNull(Check(model, new[] { Rule("min", "MinDistance", null, null, "1") }));
			Assert.Null(Check(model, new[] { Rule("min", "MinDistance", null, null, "one") }));
			Assert.Null(Check(model, new[] { Rule("count", "ObjectsCountInGroup", null, null) }, new { IfcTypes = new[] { "IfcDoor" } }));
		}
	}
}
