using System.Linq;
using Pelvira.Geometry;
using Xunit;

namespace McKM.Tests
{
	/// <summary>The rules the jobs rest on: the positions of a project's parts, the masses and counts of bars and distributions, an element's cuttings, the profile kinds of a fence's elements.</summary>
	[Collection("host")]
	public class RuleTests : Host
	{
		private static string NewPosition(KmProject project, KmGroup group, string nodes, string node, string type)
		{
			return project.CreateKmGenericMetaObject(nodes, node, group, type).PartPosition;
		}

		[Fact]
		public void PartsAreNumberedPerTypeAndGroupWithTheSmallestFreeNumber()
		{
			KmProject project = KmProject.GetCurrent();
			Assert.True(project.IsValid);
			KmGroup group = project.CreateRootConstruction(KmProject.PrjType.KM);
			IKmGenericMetaObj first = project.CreateKmGenericMetaObject("metapiles", "metapile", group, "Pile");
			Assert.Equal("Св1", first.PartPosition);
			Assert.Equal("Св2", NewPosition(project, group, "metapiles", "metapile", "Pile"));
			// each type counts on its own, with the prefix that the project's types give it
			Assert.Equal("Ог1", NewPosition(project, group, "metafences", "metafence", "Fence"));
			Assert.Equal("Пл1", project.CreateMetaPlate(group, "Plate").PartPosition);
			Assert.Equal("К1", project.CreateMetaObject(group, "Column").PartPosition);
			// a type the project does not know is numbered without a prefix of its own
			Assert.Equal("NoPrefix1", NewPosition(project, group, "metapiles", "metapile", "Truss"));
			// the number freed by a deleted part is given again
			Assert.True(first.PrjNode.Erase());
			Assert.Equal("Св1", NewPosition(project, group, "metapiles", "metapile", "Pile"));
			Assert.Equal("Св3", NewPosition(project, group, "metapiles", "metapile", "Pile"));
			// another group counts from 1
			KmGroup other = project.CreateRootConstruction(KmProject.PrjType.KM);
			Assert.Equal("Св1", NewPosition(project, other, "metapiles", "metapile", "Pile"));
		}

		[Fact]
		public void APositionSplitsIntoThePrefixOfItsTypeAndItsNumber()
		{
			KmProject project = KmProject.GetCurrent();
			int numberAt;
			Assert.Equal(12, KmMetaObject.sGetNumberFromPosString("Пл12", out numberAt));
			Assert.Equal(2, numberAt);
			Assert.Equal(-1, KmMetaObject.sGetNumberFromPosString("К1а", out numberAt));
			Assert.Equal(-1, KmMetaObject.sGetNumberFromPosString("Ог", out numberAt));
			Assert.Equal("Plate", KmMetaObject.sGetObjTypeIDFromPosString("Пл12", project));
			Assert.Equal("Column", KmMetaObject.sGetObjTypeIDFromPosString("К3", project));
			Assert.Equal("", KmMetaObject.sGetObjTypeIDFromPosString("Ж3", project));
		}

		[Fact]
		public void ADistributionCountsTheBarsOfItsRangesWithTheirMarginsTheAdditionalStepAndTheMultiplier()
		{
			var distribution = new RfDistributionInstance();
			// a range of 10 steps of 100 has a bar at each end
			Assert.Equal(11, distribution.GetElementsCount());
			Assert.True(distribution.SetRangesCount(3));
			Assert.Equal(33, distribution.GetElementsCount());
			Assert.Equal(3 * 1000 + 2 * 100, distribution.GetDiapasonsLength());
			// a range with no margin shares its first bar with the range before it
			Assert.True(distribution.Ranges[1].SetMargin(0));
			Assert.Equal(32, distribution.GetElementsCount());
			Assert.Equal(3 * 1000 + 100, distribution.GetDiapasonsLength());
			Assert.True(distribution.Ranges[2].SetElementsCount(6));
			Assert.Equal(5, distribution.Ranges[2].StepsCount);
			Assert.Equal(27, distribution.GetElementsCount());
			Assert.False(distribution.Ranges[2].SetStepLength(0));
			// an additional step adds one bar whatever its side, and its length
			Assert.True(distribution.SetAdditionalStep(-50));
			Assert.Equal(28, distribution.GetElementsCount());
			Assert.Equal(1000 + 1000 + 100 + 500 + 50, distribution.GetFullDistributionLength());
			Assert.False(distribution.SetCountMultiplier(0));
			Assert.True(distribution.SetCountMultiplier(2));
			Assert.Equal(56, distribution.GetElementsCount());
			// ranges go from the end; the first keeps its steps
			Assert.True(distribution.Ranges[0].SetStepsCount(4));
			Assert.True(distribution.SetRangesCount(1));
			Assert.Equal((4 + 1 + 1) * 2, distribution.GetElementsCount());
			Assert.False(distribution.SetRangesCount(0));
		}

		[Fact]
		public void ABarWeighsItsRunningMassByItsLengthAndIsCountedByItsCalculationMode()
		{
			var bar = new RfBarInstance();
			Assert.True(bar.SetBaseShape(new LineSeg3d(Point3d.Origin, new Point3d(2500, 0, 0))));
			Assert.True(bar.SetProjectionView(RfProjectionView.Frontal));
			Assert.True(bar.SetByGost(new RfBarGostSizes { Standard = "ГОСТ 34028-2016", StandardClass = "А500С", Diameter = 12, RunningMeterMass = 0.888, BendRadiusCoefficient = "2.5d" }));
			Assert.Equal(12, bar.Diameter);
			Assert.Equal(0.888 * 2.5, bar.Mass, 9);
			// only a straight bar is stretched, to no less than 5 and never through its start
			Assert.True(bar.SetLength(3000));
			Assert.False(bar.SetLength(4));
			Assert.Equal(3000, bar.Length, 9);
			Assert.Equal(0.888 * 3, bar.Mass, 9);
			// a bar in the drawing joins the reinforcement of the project, counted by separate positions
			KmGroup group = KmProject.GetCurrent().CreateRootConstruction(KmProject.PrjType.RF);
			Assert.True(bar.DbEntity.AddToCurrentDocument());
			Assert.Equal(group.ID, bar.RfMetaObj.HostGroup.ID);
			Assert.Equal(bar.Mass, bar.CalculatedMass);
			var distribution = new RfDistributionInstance();
			Assert.True(distribution.DbEntity.AddToCurrentDocument());
			Assert.True(distribution.SetObjectToDistribution(bar.ID));
			// the distribution joins its bar's insertion in the project, and the bar stays there
			Assert.Equal(bar.DbEntity.ProjectNode.Parent.ID, distribution.DbEntity.ProjectNode.Parent.ID);
			Assert.NotNull(bar.RfMetaObj);
			Assert.Equal(11, distribution.GetElementsCountByCalcMode());
			Assert.Equal(11 * bar.Mass, distribution.GetMassByCalcMode(), 9);
			// by running metres the bar counts its length and the mass of a metre
			Assert.True(bar.SetCalculationMode(RfCalculationMode.ByRunningMeters));
			Assert.Equal(0.888, bar.CalculatedMass);
			Assert.Equal(3000, bar.GetSpecBarLength(), 9);
			Assert.Equal(11 * 3.0, distribution.GetElementsCountByCalcMode(), 9);
			Assert.Equal(0.888, distribution.GetMassByCalcMode());
			Assert.Equal(11 * bar.Mass, distribution.GetMass(), 9);
		}

		private static Km3dCuttingByPlane Plane(bool fromEnd, double depth1, double depth2)
		{
			return new Km3dCuttingByPlane { CutFromEnd = fromEnd, DepthOfCut1 = depth1, DepthOfCut2 = depth2 };
		}

		[Fact]
		public void TheCuttingServiceKeepsEachToolOnceAndExtendsTheElementByItsDeepestPlaneCuts()
		{
			var service = new Km3dCuttingService(null);
			Km3dCuttingByPlane start = Plane(false, -50, -20), end = Plane(true, -30, 10), inside = Plane(false, 40, 40);
			Assert.True(service.AddCuttingTool(start));
			Assert.False(service.AddCuttingTool(start));
			Assert.False(new Km3dCuttingService(null).AddCuttingTool(start));
			Assert.True(service.AddCuttingTool(end));
			Assert.True(service.AddCuttingTool(inside));
			Assert.Same(end, service.GetCuttingTool(end.ID));
			service.GetExtendings(out double atStart, out double atEnd);
			Assert.Equal(50, atStart);
			Assert.Equal(30, atEnd);
			Assert.True(service.RemoveCuttingTool(start.ID));
			Assert.Null(start.Parent);
			Assert.False(service.RemoveCuttingTool(start.ID));
			service.GetExtendings(out atStart, out atEnd);
			Assert.Equal(0, atStart);
			Assert.Equal(new[] { end, inside }, service.Cuttings.Cast<Km3dCuttingByPlane>());
		}

		[Fact]
		public void ANewPlateTakesTheColourOfTheHostsParameter()
		{
			Assert.True(Pelvira.AplicationServices.McParamManager.SetParam(0x332211, 33005));
			Assert.Equal(System.Drawing.Color.FromArgb(0x11, 0x22, 0x33).ToArgb(), new KmPlateInstance(false).DbEntity.Color.ToArgb());
		}

		/// <summary>A profile made by its class id, as the core makes an object, takes its schematic colour from the host's parameter with no error.</summary>
		[Fact]
		public void ANewProfileTakesTheColourOfTheHostsParameter()
		{
			int start = Printed.GetStringBuilder().Length;
			Assert.True(Pelvira.AplicationServices.McParamManager.SetParam(0x332211, 33002));
			var profile = Assert.IsType<KmObjectInstance>(Pelvira.DatabaseServices.McObjectManager.Create(new System.Guid("3310A23F-3487-4774-AC8D-2F74609F0868")));
			Assert.Equal(System.Drawing.Color.FromArgb(0x11, 0x22, 0x33).ToArgb(), profile.DbEntity.Color.ToArgb());
			Assert.Equal("", Printed.ToString().Substring(start));
		}

		[Fact]
		public void AFenceElementTakesEachProfileKindItsListOffers()
		{
			Pelvira.McDynamicProperty kind = new KmFenceInst().GetProperty("fe_ST_0");
			string[] offered = kind.GetStandardValues().Cast<string>().ToArray();
			Assert.Contains(kind.GetValue(), offered);
			foreach (string offer in offered)
				Assert.True(kind.SetValue(offer), offer);
			Assert.Equal(KmObject.KmCompositeSectionType.k1Rectangular, kind.GetValue());
		}

		[Fact]
		public void TheReinforcementTypesSavedAgainKeepOneNodeForEachSubtype()
		{
			// pasting objects of two subtypes from another project copies each in turn, saving the types each time
			KmProject project = KmProject.GetCurrent();
			RfElementType other = RfSpecificationTypes.GetTypesFromProjectXML().GetElementType("PartKM");
			Assert.True(project.CopyRfSubTypeFromAnotherProject(other.AddNewSubtype()));
			Assert.True(project.CopyRfSubTypeFromAnotherProject(other.AddNewSubtype()));
			Pelvira.Projects.McPrjNode spec = project.PrjNode.GetChildNode("rf_specification");
			object[] subtypes = spec.SelectNodes("[node-type = \"subtype\"]", true).Select(n => n.CustomProperties["id"]).ToArray();
			Assert.Equal(subtypes.Distinct(), subtypes);
		}
	}
}
