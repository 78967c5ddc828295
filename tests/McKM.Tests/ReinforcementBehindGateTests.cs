using System;
using System.Linq;
using Pelvira;
using Pelvira.Engine;
using Pelvira.Geometry;
using Pelvira.Objects;
using Xunit;

namespace McKM.Tests
{
	/// <summary>The reinforcement commands (stRfBar, stRfDistribution, stRfArea) past their gate.</summary>
	[Collection("host")]
	public class ReinforcementBehindGateTests : BehindTheGate
	{
		[Fact]
		public void BarsADistributionOfABarAndAnAreaArePlacedByTheirPoints()
		{
			// the commands ask the parts database for its folder of reinforced concrete
			DataService.GetFolder(@"DB\BearingStructures\ReinforcedConcrete", true);
			// stRfBar places a bar a run (its dialog is off), by its points until Enter
			RunBehindTheGate(() => Call("RfCommands", "_InsertRfBarInstance", RfBarInstance.BarPlaceMode.Common), "0,0", "1000,0", "");
			RunBehindTheGate(() => Call("RfCommands", "_InsertRfBarInstance", RfBarInstance.BarPlaceMode.Common), "0,2000", "@1500,0", "");
			RfBarInstance[] bars = Placed<RfBarInstance>();
			Assert.Equal(new[] { 1000.0, 1500.0 }, bars.Select(b => Math.Round(b.Length)));
			Assert.All(bars, b => Assert.NotNull(b.RfMetaObj));

			// stRfDistribution lays the first bar out across it by a count of bars: one bar is asked again
			RfDistributionInstance distribution = null;
			string printed = RunBehindTheGate(() =>
			{
				distribution = new RfDistributionInstance();
				distribution.SetTrajectoryByType(RfDistributionTrajectoryType.Linear);
				Call(distribution, "ReadFromRegister", RfUtil.GetCurrentStorage("DistribPlaceMode"));
				Assert.Equal(hresult.s_Ok, distribution.PlaceObject());
			}, Handle(bars[0].ID), "500,1000", "1", "5");
			Assert.Equal(3, printed.Split('\n').Count(l => l.StartsWith(Resources.Strings.SpecifyAmount)));
			Assert.Same(bars[0], distribution.SourceRfBar);
			Assert.Equal(5, distribution.GetElementsCount());
			Assert.Equal(4 * distribution.FirstDiapason.StepLength, distribution.GetFullDistributionLength(), 9);

			// stRfArea lays bars across the contour drawn both ways, a step apart
			RunBehindTheGate(() =>
			{
				KmProject project = KmProject.GetCurrent();
				RfAreaInstance area = new RfAreaInstance();
				Assert.True(area.DbEntity.AddToCurrentDocument());
				KmGroup group = project.GetWorkingGroup(true, project.CorrectProjType(KmProject.PrjType.RF));
				group.CreateRfObjInsertion(area.DbEntity);
				Call(area, "CreateMetaAreaAndBindObject", group, "Product");
				area.ReadFromRegister(RfUtil.GetCurrentStorage("AreaPlaceMode"));
				Assert.Equal(hresult.s_Ok, area.PlaceObject());
			}, "0,0", "3000,0", "3000,2000", "0,2000", "", "1500,1000");
			RfAreaInstance placed = Placed<RfAreaInstance>().Single();
			BoundBlock contour = placed.GetECSContours().Single().OrthoBoundBlock();
			Assert.Equal(new[] { 3000.0, 2000.0 }, new[] { contour.SizeByX, contour.SizeByY });
			Assert.Equal(2000 / placed.HorizontalDistrib.DistrStep, placed.HorizontalDistrib.RfCount);
			Assert.Equal(3000 / placed.VerticalDistrib.DistrStep, placed.VerticalDistrib.RfCount);
		}

		[Fact]
		public void ARectangularContourWhoseWidthIsLeftEmptyAtItsSizesTakesItsSecondPoint()
		{
			DataService.GetFolder(@"DB\BearingStructures\ReinforcedConcrete", true);
			RfContourInstance.s_bLengthInitByUser = RfContourInstance.s_bWidthInitByUser = false;
			// stRfContour: its length typed at the sizes option, its width left empty, then the second point and no holes
			string printed = RunBehindTheGate(() => Assert.Equal(hresult.s_Ok, new RfContourInstance().PlaceObject()),
				Resources.Strings.Rectangular, "0,0", "S", "3000", "", "3000,2000", "N");
			Assert.Equal(2, printed.Split('\n').Count(l => l.StartsWith(Resources.Strings.SpecifySecondPoint)));
			Assert.Single(printed.Split('\n'), l => l.StartsWith(Resources.Strings.AddHoles));
		}

		[Fact]
		public void AProductOfAStructuralElementInsertedAgainGoesToTheAssemblyOfItsMark()
		{
			RunBehindTheGate(() =>
			{
				KmProject project = KmProject.GetCurrent();
				KmGroup host = project.GetWorkingGroup(true, project.CorrectProjType(KmProject.PrjType.RF));
				// the assembly that the product's first insertion made (RfUtil.TryAddToRfProject)
				KmGroup assembly = host.CreateSubGroup("kmconstruction");
				assembly.Position = "Б1";
				assembly.Designation = "1.020-1";
				Assert.True(assembly.SetRfAssemblyType(RfAssemblyTypes.StructElement));
				McParametricObject product = new McParametricObject();
				product.Public.Add(new ExValue("Mark", "Б1"));
				product.Public.Add(new ExValue("Designation", "1.020-1"));
				Assert.Equal(assembly.ID, ((KmGroup)Call("RfUtil", "FindRfAssemblyGroup", product, host))?.ID);
			});
		}

		[Fact]
		public void ABarSharingItsPositionTakesTheNewPositionGivenIt()
		{
			DataService.GetFolder(@"DB\BearingStructures\ReinforcedConcrete", true);
			RunBehindTheGate(() => Call("RfCommands", "_InsertRfBarInstance", RfBarInstance.BarPlaceMode.Common), "0,0", "1000,0", "");
			RunBehindTheGate(() => Call("RfCommands", "_InsertRfBarInstance", RfBarInstance.BarPlaceMode.Common), "0,2000", "@1000,0", "");
			RfBarInstance[] bars = Placed<RfBarInstance>();
			RunBehindTheGate(() => Assert.True(bars[1].SetPartPosition(bars[0].RfMetaObj.PartPosition)));
			Assert.Equal(2, bars[0].RfMetaObj.GetBoundInsertionsCount(false));
			// the first bar leaves the shared position for a new one of its own
			RunBehindTheGate(() => Assert.True(bars[0].SetPartPosition("5")));
			Assert.Equal("5", bars[0].RfMetaObj.PartPosition);
			Assert.Equal(1, bars[1].RfMetaObj.GetBoundInsertionsCount(false));
		}
	}
}
