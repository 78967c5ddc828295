/*
 * Merges an edited copy of a storey model back into the model, through ModelMerger and through the
 * merge dialog's view model. The merged result is checked after it is written as IFC and read
 * back. Reopen does this through a temp file, so the copies share the current model's GlobalIds
 * and objects pair by Guid. Merger settings steer the result: UpdatableProperties lists the
 * properties each type may take from the update, ObjectMaps pairs an update Guid with a current
 * one, and DeletableTypes lets objects missing from the update be removed.
 */
using System.Linq;
using System.Text.RegularExpressions;
using LorreVan.FileMerge;
using LorreVanDialogs;
using Pelvira.Geometry;
using Xbim.Common.Step21;
using Xbim.Ifc4.Interfaces;
using Xunit;

namespace LorreVan.Tests
{
	/// <summary>
	/// An updated copy of a model merged into the model by ModelMerger: objects paired by GlobalId.
	/// </summary>
	public class MergeTests
	{
		/// <summary>
		/// Runs before any test in the class, so the models can find the program's data.
		/// </summary>
		static MergeTests()
		{
			Data.Init();
		}

		/// <summary>
		/// The model is saved to a temp file named for the test and read into a fresh model. This
		/// gives a separate copy that holds the same GlobalIds.
		/// </summary>
		private static Model Reopen(Model model, string name)
		{
			var file = Data.TempFile(name);
			Assert.True(model.Save(file));
			var copy = new Model(XbimSchemaVersion.Ifc2X3);
			Assert.True(copy.OpenIfcFile(file));
			return copy;
		}

		[Fact]
		public void AnUpdatedModelMergesIntoTheCurrentOneByGuid()
		{
			var current = Data.BuildStorey(out LineWall wall);
			var update = Reopen(current, "update.ifc");
			var updatedSpace = update.Objects<Space>().Single();
			updatedSpace.Name = "Kitchen";
			var updatedWall = update.Objects<LineWall>().Single(w => w.Guid == wall.Guid);
			updatedWall.SetSingleValueProperty("Pset_WallCommon", "FireRating", "REI 90");
			var storey = update.Objects<Storey>().Single();
			// This wall exists only in the update, so it has a Guid the current model lacks.
			var added = new LineWall(storey, updatedWall.Materials.MaterialLayerSet, 3000, new Point3d(0, 4000, 0), new Point3d(6000, 4000, 0), MaterialJustify.Center);

			var merger = new ModelMerger();
			// Only Space has entries here, listing its name, placement and representation.
			merger.UpdatableProperties.Add(typeof(Space), new[] { "Name", "ObjectPlacement", "Representation" }.ToList());
			merger.InMerge(current, update);

			var merged = Reopen(current, "merged.ifc");
			// Two walls come from the current model and one is added from the update.
			Assert.Equal(3, merged.Objects<LineWall>().Count());
			Assert.Contains(merged.Objects<LineWall>(), w => w.Guid == added.Guid);
			Assert.Equal("Kitchen", merged.Objects<Space>().Single().Name);
			// The wall's property change comes through although LineWall has no entry in
			// UpdatableProperties.
			Assert.Equal("REI 90", merged.Objects<LineWall>().Single(w => w.Guid == wall.Guid).GetPropertySingleValue("Pset_WallCommon", "FireRating").ToString());
			// The opening is in both models, so it is kept once and not duplicated.
			Assert.Single(merged.Objects<Architecture.Opening>());
		}

		[Fact]
		public void AnObjectMapPairsObjectsOfOtherGuids()
		{
			var current = Data.BuildStorey(out _);
			var update = Reopen(current, "update2.ifc");
			var space = update.Objects<Space>().Single();
			var oldGuid = space.Guid;
			// The space gets a new Guid in the update. The file saved next keeps that state for
			// the unmapped run, while the update object itself is used in the mapped run.
			space.Guid = System.Guid.NewGuid();
			space.Name = "Hall";
			var file = Data.TempFile("update2b.ifc");
			Assert.True(update.Save(file));

			// without a map the space of the new Guid is another object, added beside the old one
			var unmapped = Reopen(current, "current2.ifc");
			// The unmapped merge reads its own copy of the update from the file.
			var copy = new Model(XbimSchemaVersion.Ifc2X3);
			Assert.True(copy.OpenIfcFile(file));
			new ModelMerger().InMerge(unmapped, copy);
			Assert.Equal(2, Reopen(unmapped, "unmapped.ifc").Objects<Space>().Count());

			var merger = new ModelMerger();
			// The key is the update's new Guid and the value the current model's Guid it stands
			// for.
			merger.ObjectMaps.Add(space.Guid, oldGuid);
			merger.UpdatableProperties.Add(typeof(Space), new[] { "Name" }.ToList());
			merger.InMerge(current, update);

			var merged = Reopen(current, "merged2.ifc").Objects<Space>().Single();
			Assert.Equal("Hall", merged.Name);
			// The paired space takes the update's name but keeps the current model's Guid.
			Assert.Equal(oldGuid, merged.Guid);
		}

		/// <summary>
		/// The merge dialog's merge (every deletable type checked, as the dialog starts) of an update
		/// that lacks the opening, has a new wall and has moved the other wall to a new storey: the
		/// opening goes, the new wall comes with its material, the moved wall leaves its old storey,
		/// and the relations keep their GlobalIds, each once.
		/// </summary>
		[Fact]
		public void AMergeRemovesTheOpeningTheUpdateLacksAndAddsTheNewWallWithItsMaterial()
		{
			var current = Data.BuildStorey(out LineWall wall);
			var update = Reopen(current, "update4.ifc");
			update.Objects<Architecture.Opening>().Single().Delete();
			var updatedWall = update.Objects<LineWall>().Single(w => w.Guid == wall.Guid);
			var added = new LineWall(update.Objects<Storey>().Single(), updatedWall.Materials.MaterialLayerSet, 3000, new Point3d(0, 4000, 0), new Point3d(6000, 4000, 0), MaterialJustify.Center);
			// This is the wall that is neither the one returned by BuildStorey nor the added one,
			// so it is the model's second wall.
			var moved = (IIfcProduct)update.Objects<LineWall>().Single(w => w.Guid != wall.Guid && w.Guid != added.Guid).Native;
			var storey = update.Objects<Building>().Single().CreateStorey();
			// Both relation edits happen inside one transaction on the update's model.
			update.BeginTransaction();
			// Before the edit, the single containment relation still holds both walls.
			update.XBimModel.Instances.OfType<IIfcRelContainedInSpatialStructure>().Single().RelatedElements.Remove(moved);
			new Create(update.XBimModel).RelContainedInSpatialStructure(r => { r.RelatingStructure = (IIfcSpatialStructureElement)storey.Native; r.RelatedElements.Add(moved); });
			update.EndTransaction();

			new MergeDialogViewModel(current, update).Inmerge();

			var file = Data.TempFile("merged4.ifc");
			Assert.True(current.Save(file));
			// This collects the 22-character GlobalId that opens each rooted entity in the data
			// section; equal counts mean no GlobalId is written twice.
			var guids = Regex.Matches(Data.Body(file), @"=IFC\w+\('([^']{22})',#").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
			Assert.Equal(guids.Count, guids.Distinct().Count());
			var merged = new Model(XbimSchemaVersion.Ifc2X3);
			Assert.True(merged.OpenIfcFile(file));
			Assert.Empty(merged.Objects<Architecture.Opening>());
			var layers = merged.Objects<LineWall>().Single(w => w.Guid == added.Guid).Materials.MaterialLayerSet;
			// The added wall comes with its layer set, in its layer order.
			Assert.Equal(new[] { "Brick", "Plaster" }, ((System.Collections.Generic.IEnumerable<MaterialLayer>)layers).Select(l => l.Material.Name));
			// Only one containment relation refers to the moved wall, so its old container no
			// longer lists it.
			Assert.Single(merged.XBimModel.Instances.OfType<IIfcRelContainedInSpatialStructure>(), r => r.RelatedElements.Any(e => e.GlobalId == moved.GlobalId));
		}

		/// <summary>
		/// The merge dialog pairs the projects of a model and of an update built apart (no GlobalId
		/// in common), so the update's storey with its space comes into the model's project.
		/// </summary>
		[Fact]
		public void TheMergeDialogBringsAnUpdateWhoseProjectHasAnotherGuidIntoTheProject()
		{
			var current = Data.BuildStorey(out _);
			// Both models are built separately, so none of their GlobalIds match.
			var update = Data.BuildStorey(out _);
			update.Objects<Space>().Single().Name = "Study";

			new MergeDialogViewModel(current, update).Inmerge();

			var merged = Reopen(current, "merged5.ifc");
			// A single project remains, because the dialog pairs the two projects.
			Assert.Single(merged.Objects<Project>());
			// The update's storey comes in with its space, beside the current one's.
			Assert.Equal(new[] { "Living room", "Study" }, merged.Objects<Space>().Select(s => s.Name).OrderBy(n => n));
		}

		[Fact]
		public void AModelWhoseSpaceIsBoundedByAWallMergesItsUpdateAndKeepsTheBoundary()
		{
			var current = Data.BuildStorey(out LineWall wall);
			var trace = new Polyline3d(new[] { new Point3d(0, 0, 0), new Point3d(6000, 0, 0) }.ToList());
			// The boundary runs along the wall's line, from (0,0) to (6000,0).
			current.Objects<Space>().Single().BoundedBy.AddRange(new[] { new SpaceBoundaryParams(SpaceBoundaryOtherSideIs.Other, wall, trace) });
			var boundary = ((IIfcRoot)current.Objects<Space>().Single().BoundedBy.Single().Native).GlobalId;
			var update = Reopen(current, "update6.ifc");
			update.Objects<Space>().Single().Name = "Kitchen";

			new ModelMerger().InMerge(current, update);

			var space = Reopen(current, "merged6.ifc").Objects<Space>().Single();
			Assert.Equal("Kitchen", space.Name);
			// After the merge, the boundary still has the GlobalId it had before.
			Assert.Equal(boundary, ((IIfcRoot)space.BoundedBy.Single().Native).GlobalId);
		}

		[Fact]
		public void AnOpeningTheUpdateLacksStaysInItsWallWhenItsTypeIsNotDeletable()
		{
			var current = Data.BuildStorey(out _);
			var update = Reopen(current, "update7.ifc");
			update.Objects<Architecture.Opening>().Single().Delete();

			// A default merger lists no deletable types, so the opening missing from the update
			// stays, along with its single void relation.
			new ModelMerger().InMerge(current, update);

			Assert.Single(current.XBimModel.Instances.OfType<IIfcRelVoidsElement>());
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ARelationOfObjectsTheUpdateLacksGoesOnlyWhenTheirTypeIsDeletable(bool openingsDeletable)
		{
			var current = Data.BuildStorey(out LineWall wall);
			var update = Reopen(current, "update3.ifc");
			// the opening is moved: deleted, and a new one (of another Guid) made elsewhere in the wall
			update.Objects<Architecture.Opening>().Single().Delete();
			// The new opening sits at 4000 instead of 1500 along the same wall, and it has a new
			// Guid.
			new Architecture.Opening(update, update.Objects<LineWall>().Single(w => w.Guid == wall.Guid), 900, 2100, 4000);

			var merger = new ModelMerger();
			merger.UpdatableProperties.Add(typeof(VerticalExtrusionWall), new[] { "HasOpenings" }.ToList());
			if (openingsDeletable)
				merger.DeletableTypes.Add(typeof(Architecture.Opening));
			merger.InMerge(current, update);

			var voids = current.XBimModel.Instances.OfType<Xbim.Ifc4.Interfaces.IIfcRelVoidsElement>().Count();
			// If openings are deletable, the old opening's relation goes and only the new one's
			// remains (1). Otherwise both relations stay (2).
			Assert.Equal(openingsDeletable ? 1 : 2, voids);
		}
	}
}
