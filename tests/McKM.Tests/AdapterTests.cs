using Pelvira.Geometry;
using Xunit;

namespace McKM.Tests
{
	/// <summary>The project's object adapter (KmProjAdapter, the class id of the project's root node) keeps the object nodes in step with their objects.</summary>
	[Collection("host")]
	public class AdapterTests : Host
	{
		[Fact]
		public void ABarsLengthReachesItsPositionThroughTheAdapterWhenTheBarIsAddedAndChanged()
		{
			KmProject.GetCurrent().CreateRootConstruction(KmProject.PrjType.RF);
			var bar = new RfBarInstance();
			Assert.True(bar.SetBaseShape(new LineSeg3d(Point3d.Origin, new Point3d(2500, 0, 0))));
			Assert.True(bar.SetByGost(new RfBarGostSizes { Standard = "ГОСТ 34028-2016", StandardClass = "А500С", Diameter = 12, RunningMeterMass = 0.888, BendRadiusCoefficient = "2.5d" }));
			// the bar joins the reinforcement of the project when it is added; its position reads its length from its object node
			Assert.True(bar.DbEntity.AddToCurrentDocument());
			var position = (RfMetaBar)bar.RfMetaObj;
			Assert.Equal(2500, position.GetLengthFromSingleObject(), 9);
			// a change reaches the node when the object is updated, as the host updates a changed object
			Assert.True(bar.SetLength(3000));
			Assert.True(bar.DbEntity.Update());
			Assert.Equal(3000, position.GetLengthFromSingleObject(), 9);
		}

		[Fact]
		public void APropertyNameOfObjAndLettersBeforeAnUnderscoreIsNoSubobjectsProperty()
		{
			KmProp.CheckPropNamePrefix("ObjDesc_Bolt_1", out string name, out int subObjId);
			Assert.Equal("ObjDesc_Bolt_1", name);
			Assert.Equal(-1, subObjId);
		}

		[Fact]
		public void AMetaplateTakesThePlatesThicknessThroughThePlatesNode()
		{
			KmProject project = KmProject.GetCurrent();
			KmGroup group = project.CreateRootConstruction(KmProject.PrjType.KM);
			var plate = new KmPlateInstance(false);
			Assert.True(plate.DbEntity.AddToCurrentDocument());
			// the plate placed in an insertion of its part's node, as placing it does
			KmPlate part = project.CreatePlateInGroup(group);
			Assert.True(part.PrjNode.CreateInsertion(plate.DbEntity.Document, "pri").SetObject(plate.DbEntity));
			plate.Thickness = 12;
			KmMetaPlate metaplate = project.CreateMetaPlate(group, "Plate");
			Assert.True(metaplate.UpdateByTemplate(plate, false));
			Assert.Equal(12.0, part.PrjNode.ObjectProperties["plateThickness"]);
			Assert.Equal(12.0, metaplate.PrjNode.ObjectProperties["plateThickness"]);
		}
	}
}
