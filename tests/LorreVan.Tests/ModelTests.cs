/*
 * Tests of the storey model and its IFC form: writing and reading back objects, relations,
 * properties and materials, and changing outlines, boundaries and units. Several cases save a
 * model with Data.TempFile and then edit the written IFC text before reading it. This produces an
 * empty property value, a nanometre unit, and a metre unit with a shared enumeration. Other cases
 * check single objects built in memory, such as a nested storey's height, an air-gap layer, a
 * wall's justification, a rounded outline and an address.
 */
using System;
using System.IO;
using System.Linq;
using LorreVan.Architecture;
using Pelvira.Geometry;
using Xbim.Common.Step21;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xunit;

namespace LorreVan.Tests
{
	/// <summary>
	/// A model of a storey with walls, an opening and a space, with materials and properties,
	/// written as IFC and read back.
	/// </summary>
	public class ModelTests
	{
		/// <summary>
		/// Runs before any test in the class, so the models can find the program's data.
		/// </summary>
		static ModelTests()
		{
			Data.Init();
		}

		[Fact]
		public void AStoreyWrittenAsIfcReadsBackWithItsObjectsRelationsAndProperties()
		{
			var model = Data.BuildStorey(out _);
			var file = Data.TempFile("storey.ifc");
			Assert.True(model.Save(file));

			var read = new Model(XbimSchemaVersion.Ifc2X3);
			Assert.True(read.OpenIfcFile(file));

			Assert.Equal(2, read.Objects<LineWall>().Count());
			var opening = read.Objects<Opening>().Single();
			var space = read.Objects<Space>().Single();
			Assert.Equal("Living room", space.Name);
			Assert.Equal("Oak", space.GetPropertySingleValue("Pset_Finishes", "FloorFinish")?.ToString());
			// Only the first wall was given FireRating, so this picks that wall out after reading.
			var wall = read.Objects<LineWall>().Single(w => w.GetPropertySingleValue("Pset_WallCommon", "FireRating") != null);
			Assert.Equal("REI 60", wall.GetPropertySingleValue("Pset_WallCommon", "FireRating").ToString());
			Assert.Equal(wall.Guid, opening.ModifiedBuildingElement.Guid);
			Assert.Equal("Ground floor", wall.ParentStorey.Name);
			// The wall and the space read back under the same storey.
			Assert.Equal(space.ParentStorey.Guid, wall.ParentStorey.Guid);
			Assert.Equal(new[] { "Brick", "Plaster" }, ((System.Collections.Generic.IEnumerable<MaterialLayer>)wall.Materials.MaterialLayerSet).Select(l => l.Material.Name));

			// the file the read model writes is the file it read
			var again = Data.TempFile("storey-again.ifc");
			Assert.True(read.Save(again));
			// Only the DATA sections are compared, through Data.Body, so the file headers are left
			// out of the comparison.
			Assert.Equal(Data.Body(file), Data.Body(again));
		}

		[Fact]
		public void AFileThatIsNotIfcIsNotOpened()
		{
			var file = Data.TempFile("not-ifc.ifc");
			File.WriteAllText(file, "Walls: 2\nSpaces: 1\n");
			var model = new Model(XbimSchemaVersion.Ifc2X3);
			// Reading a non-IFC file throws, and the model is left with no walls.
			Assert.ThrowsAny<Exception>(() => model.OpenIfcFile(file));
			Assert.Empty(model.Objects<LineWall>());
		}

		[Fact]
		public void ASpaceGivenANewOutlineReportsTheNewFootprint()
		{
			var space = Data.BuildStorey(out _).Objects<Space>().Single();
			// The footprint is 6000 × 4000 = 24,000,000; the new 3000 × 4000 outline gives
			// 12,000,000.
			Assert.Equal(24000000, space.Footprint.Area, 0);
			space.SetRepresentation(2700, new Contour(new Polyline3d(new[] { new Point3d(0, 0, 0), new Point3d(3000, 0, 0), new Point3d(3000, 4000, 0), new Point3d(0, 4000, 0), new Point3d(0, 0, 0) }.ToList())));
			Assert.Equal(12000000, space.Footprint.Area, 0);
		}

		[Fact]
		public void ABoundaryOfASpaceWithNoElementHasItsInternalNormalTowardsTheRoom()
		{
			var model = Data.BuildStorey(out LineWall wall);
			var space = model.Objects<Space>().Single();
			var outline = new Polyline3d(new[] { new Point3d(0, 0, 0), new Point3d(6000, 0, 0), new Point3d(6000, 4000, 0), new Point3d(0, 4000, 0), new Point3d(0, 0, 0) }.ToList());
			var slab = new Slab(model, model.Objects<Storey>().Single(), wall.Materials.MaterialLayerSet, outline);
			// The slab bounds the whole outline, while the second boundary has no element and runs
			// down the west side from (0,4000) to (0,0).
			space.BoundedBy.AddRange(new[]
			{
				new SpaceBoundaryParams(SpaceBoundaryOtherSideIs.Other, slab, outline),
				new SpaceBoundaryParams(SpaceBoundaryOtherSideIs.Other, null, new Polyline3d(new[] { new Point3d(0, 4000, 0), new Point3d(0, 0, 0) }.ToList())),
			});
			// The boundary with no element reads back with type Unknown.
			var open = space.BoundedBy.Single(b => b.BoundaryType == SpaceBoundaryType.Unknown);
			// The room lies at x greater than 0 from the west side, so the internal normal is +X.
			Assert.True(open.GetInternalNormal().IsEqualTo(Vector3d.XAxis));
		}

		[Fact]
		public void AnEmptyPropertyReadFromAFileCanBeSet()
		{
			var file = Data.TempFile("storey-empty.ifc");
			Assert.True(Data.BuildStorey(out var built).Save(file));
			// The wall's FireRating entry is replaced with a LoadBearing property that has no
			// value ($).
			File.WriteAllText(file, File.ReadAllText(file).Replace("IFCPROPERTYSINGLEVALUE('FireRating',$,IFCLABEL('REI 60'),$)", "IFCPROPERTYSINGLEVALUE('LoadBearing',$,$,$)"));
			var read = new Model(XbimSchemaVersion.Ifc2X3);
			Assert.True(read.OpenIfcFile(file));
			var wall = read.Objects<LineWall>().Single(w => w.Guid == built.Guid);
			wall.Properties["LoadBearing"].SetValue(true);
			Assert.Equal(true, wall.Properties["LoadBearing"].GetValue());
		}

		[Fact]
		public void AStoreyNestedInAStoreyHasTheDefaultHeight()
		{
			var storey = new Project(new Model(XbimSchemaVersion.Ifc2X3), "House").CreateBuilding().CreateStorey();
			// The nested storey's height reads 5.
			Assert.Equal(5d, storey.CreateStorey().Height);
		}

		[Fact]
		public void AFileInNanometresReadsBackInNanometres()
		{
			var file = Data.TempFile("storey-nm.ifc");
			Assert.True(Data.BuildStorey(out _).Save(file));
			// Only the unit prefix changes, from MILLI to NANO.
			File.WriteAllText(file, File.ReadAllText(file).Replace(".LENGTHUNIT.,.MILLI.,.METRE.", ".LENGTHUNIT.,.NANO.,.METRE."));
			var read = new Model(XbimSchemaVersion.Ifc2X3);
			Assert.True(read.OpenIfcFile(file));
			Assert.Equal(UnitName.Nanometers, read.Project.DefaultUnits.DefaultLengthUnit.UnitName);
		}

		/// <summary>
		/// A model in metres scaled to millimetres: the storey's optional elevation, and an
		/// enumeration that two properties share, are scaled once.
		/// </summary>
		[Fact]
		public void AModelInMetresScaledToMillimetresScalesTheElevationAndASharedEnumerationOnce()
		{
			var model = new Model(XbimSchemaVersion.Ifc4);
			new Project(model, "House").CreateBuilding().CreateStorey().Elevation = 3;
			var file = Data.TempFile("storey-m.ifc");
			Assert.True(model.Save(file));
			// Removing the prefix turns the length unit into plain metres.
			var text = File.ReadAllText(file).Replace(".LENGTHUNIT.,.MILLI.,.METRE.", ".LENGTHUNIT.,$,.METRE.");
			// The text is inserted before the last ENDSEC, which closes the data section. It adds
			// one enumeration holding 2 and two enumerated values that both refer to it.
			File.WriteAllText(file, text.Insert(text.LastIndexOf("ENDSEC;", StringComparison.Ordinal), "#9001=IFCPROPERTYENUMERATION('Widths',(IFCLENGTHMEASURE(2.)),$);\n" +
				"#9002=IFCPROPERTYENUMERATEDVALUE('A',$,(IFCLENGTHMEASURE(2.)),#9001);\n#9003=IFCPROPERTYENUMERATEDVALUE('B',$,(IFCLENGTHMEASURE(2.)),#9001);\n"));
			var read = new Model(XbimSchemaVersion.Ifc4);
			Assert.True(read.OpenIfcFile(file));
			new LorreVan.Tools.ModelScaler().ScaleToMmLengthUnit(read);
			// The elevation of 3 metres becomes 3000 millimetres.
			Assert.Equal(3000, read.Objects<Storey>().Single().Elevation, 3);
			// The shared value 2 reads 2000, not 2,000,000, so it is scaled only once although two
			// properties point to it.
			Assert.Equal(2000, (double)(IfcLengthMeasure)read.XBimModel.Instances.OfType<IIfcPropertyEnumeration>().Single().EnumerationValues.Single(), 3);
		}

		[Fact]
		public void AnUnventilatedAirGapLayerReadsBackAsOne()
		{
			// The layer has no material; its type alone marks it as an unventilated air gap.
			System.Collections.Generic.IEnumerable<MaterialLayer> layers = new MaterialLayerSet(new Model(XbimSchemaVersion.Ifc2X3), new[] { new MaterialLayer(50, null, MaterialLayerType.UnventilatedAirGap) });
			Assert.Equal(MaterialLayerType.UnventilatedAirGap, layers.Single().IsAir);
		}

		[Fact]
		public void AWallJustifiedRightReportsItsLayersJustifiedRight()
		{
			var model = new Model(XbimSchemaVersion.Ifc2X3);
			var storey = new Project(model, "House").CreateBuilding().CreateStorey();
			var layers = new MaterialLayerSet(model, new[] { new MaterialLayer(300, new Material(model, "Brick")) }, "Wall 300");
			var wall = new LineWall(storey, layers, 3000, new Point3d(0, 0, 0), new Point3d(6000, 0, 0), MaterialJustify.Right);
			Assert.Equal(MaterialJustify.Right, wall.Materials.Justify);
		}

		[Fact]
		public void ARoundedRectangleRunsAlongItsFourSidesAndFourQuarterArcs()
		{
			var outline = Internal.GeometryConverter.RoundedRect(6000, 4000, 500);
			// The straight parts are 6000 − 2×500 = 5000 and 4000 − 2×500 = 3000, each twice. The
			// four quarter arcs make one circle of 2π × 500, about 3141.6, for a total of about
			// 19141.6.
			Assert.Equal(2 * 5000 + 2 * 3000 + 2 * Math.PI * 500, outline.GetLength(), 0);
		}

		[Fact]
		public void AnAddressGivenNewLinesHoldsOnlyTheNewLines()
		{
			var address = new PostalAddress(new Model(XbimSchemaVersion.Ifc4), new[] { "Old street 1" });
			address.AddressLines = new[] { "New street 2" };
			// Setting the lines replaces the old line instead of adding to it.
			Assert.Equal(new[] { "New street 2" }, address.AddressLines);
		}
	}
}
