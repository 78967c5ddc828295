using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DataServices;
using Pelvira.Engine;
using Pelvira.Geometry;
using Pelvira.Symbols.Tables;
using Xunit;

namespace McKM.Tests
{
	/// <summary>
	/// The jobs of 008's licensed views, assemblies and specifications, which the host refuses at
	/// their gate (the licence service grants none): each test starts behind the gate, running what
	/// the command's body runs once its gate lets it pass, with the host stand-in answering the prompts.
	/// </summary>
	[Collection("host")]
	public class ViewsSpecsBehindGateTests : BehindTheGate
	{
		/// <summary>A beam or column of a double tee placed by the points answered (PlaceProfile).</summary>
		private static KmObjectInstance PlaceProfile(bool column, params string[] points)
		{
			Assert.Equal(hresult.s_Ok, PlaceProfile(column, KmObject.KmCompositeSectionType.k1DoubleTee, out KmObjectInstance profile, points));
			return profile;
		}

		/// <summary>stAdd3dView's body: a 3D view of the working construction where the point is answered.</summary>
		private static hresult Add3dView()
		{
			return KmProject.GetCurrent().CreateView(null, KmView.KmViewType.k3d, Plane3d.XYPlane, null, KmProject.PrjType.KM).PlaceObject();
		}

		[Fact]
		public void ProfilesArePlacedInA3dViewAndAnAssemblyIsMadeOfThem()
		{
			hresult placed = hresult.s_Ok;
			// the view's place not answered: the view goes
			RunBehindTheGate(() => placed = Add3dView(), "");
			Assert.Equal(hresult.e_Fail, placed);
			Assert.Empty(Placed<KmViewInstance>());
			RunBehindTheGate(() => placed = Add3dView(), "5000,5000");
			Assert.Equal(hresult.s_Ok, placed);
			KmViewInstance view = Placed<KmViewInstance>().Single();
			Assert.True(view.Is3d);
			// stKmUse3dModels' body: the profiles are placed in 3D, in the view
			KmProject.GetCurrent().Is3dMode = true;
			KmObjectInstance beam = PlaceProfile(false, "0,0,3000", "6000,0,3000");
			KmObjectInstance column = PlaceProfile(true, "6000,0,0");
			Assert.Equal(new[] { beam.ID, column.ID }, view.KmV.GetKmObjInstancesIds());
			// stMakeAsmOccFromObjs' body: the view selected with them is no part and is left out; the
			// beam gives the occurrence its origin, and the occurrence's view is moved to the point
			string printed = RunBehindTheGate(() => typeof(CommandMakeAsm).GetMethod("MakeAsmFromObj", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { true }),
				Handle(beam.ID) + "," + Handle(column.ID) + "," + Handle(view.ID), "0,0,3000", "20000,5000");
			Assert.Contains(string.Format(McKM.Resources.Strings.NumOfObjsMoved, McKM.Resources.Strings.Construction, 2), printed);
			KmAsmOccInst occurrence = Placed<KmAsmOccInst>().Single();
			Assert.Equal(view.ID, occurrence.HostViewInst.ID);
			Assert.Equal(new[] { occurrence.ID }, view.KmV.GetKmObjInstancesIds());
			KmViewInstance source = occurrence.SrcViewId.GetObjectOfType<KmViewInstance>();
			Assert.True(source.Is3d);
			Assert.Equal(McKM.Resources.Strings.Construction, source.HostKmGroup.Name);
			Assert.Equal(view.HostKmGroup.ID, source.HostKmGroup.PrjNode.Parent.ID);
			Assert.Equal(new[] { beam.ID, column.ID }, source.KmV.GetKmObjInstancesIds());
			occurrence.GetECS(out Matrix3d ecs);
			Assert.Equal(new Point3d(15000, 0, 3000), Point3d.Origin.TransformBy(ecs));
		}

		[Fact]
		public void EscapeAtThePlaceOfANewAssemblyOccurrenceUndoesIt()
		{
			// stMakeAsmOccFromObjs' body, the occurrence's place answered with Escape
			RunBehindTheGate(() => Add3dView(), "5000,5000");
			KmProject.GetCurrent().Is3dMode = true;
			KmObjectInstance beam = PlaceProfile(false, "0,0,3000", "6000,0,3000");
			RunBehindTheGate(() => Call("CommandMakeAsm", "MakeAsmFromObj", true), Handle(beam.ID), CommandLineWindow.Escape);
			Assert.Empty(Placed<KmAsmOccInst>());
		}

		[Fact]
		public void ProfilesChosenGoToANewConstruction()
		{
			// stMakeAsmFromObjs' body: the profiles chosen go to a view of a new construction of the
			// working group, of the kind of their view
			KmObjectInstance beam = PlaceProfile(false, "0,0", "6000,0");
			KmObjectInstance column = PlaceProfile(true, "500,500");
			string printed = RunBehindTheGate(() => Call("CommandMakeAsm", "MakeAsmFromObj", false), Handle(beam.ID) + "," + Handle(column.ID));
			Assert.Contains(string.Format(McKM.Resources.Strings.NumOfObjsMoved, McKM.Resources.Strings.Construction, 2), printed);
			Assert.All(Placed<KmObjectInstance>(), profile => Assert.Equal(McKM.Resources.Strings.Construction, profile.HostViewInst.HostKmGroup.Name));
		}

		[Fact]
		public void ARowOfTheElementsSpecificationThatTwoPositionsShareCountsThePiecesOfBothWithTheMassOfOne()
		{
			// the library's standard part that a new profile takes, of 22.4 kg a piece
			DataElement standardBeam = DataService.CreateElement(DataService.GetFolder("DB\\Profiles", true), "Двутавр", 0);
			standardBeam.Id = 5953229839950921681;
			Pelvira.Engine.DataTable sizes = new Pelvira.Engine.DataTable();
			sizes.Columns.Add(new DBTableColumnInfo { strName = "massa", lValueType = 1 });
			sizes.Rows.Add(new object[] { 22.4 });
			Pelvira.Engine.DataTable.Of(standardBeam).Add(sizes);
			try
			{
				// a beam in each of two constructions, each the first of its own (Б1), the same in all else
				KmProject project = KmProject.GetCurrent();
				KmObjectInstance first = PlaceProfile(false, "0,0", "6000,0");
				Assert.True(project.ActivateGroup(project.CreateRootConstruction(KmProject.PrjType.KM)));
				KmObjectInstance second = PlaceProfile(false, "0,0", "6000,0");
				// both described in one list of rows, as the list specifications describe every construction
				Type row = typeof(KmElementsSpecificationTable).GetNestedType("KmElemSpecDescription", BindingFlags.NonPublic);
				var rows = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(row));
				var specification = new KmElementsSpecificationTable();
				foreach (KmObjectInstance beam in new[] { first, second })
					Call(specification, "AddDescription", beam.HostViewInst.HostKmGroup, beam.MetaObject, rows);
				object only = rows.Cast<object>().Single();
				Assert.Equal("2", row.GetField("m_sCount").GetValue(only));
				// the mass of one piece (22.4 kg where the part is built from the library afresh:
				// the parts built are kept for the whole process)
				Assert.Equal(first.CalculateMass(), (double)row.GetField("m_dMass").GetValue(only), 9);
			}
			finally
			{
				DataService.Delete(standardBeam);
			}
		}

		[Fact]
		public void ASpecificationListsTheSizeOfTheProfilesPlacedWithTheMassOfEachType()
		{
			// the library's standard part that a new profile takes, its first size
			DataElement standardBeam = DataService.CreateElement(DataService.GetFolder("DB\\Profiles", true), "Двутавр", 0);
			standardBeam.Id = 5953229839950921681;
			Pelvira.Engine.DataTable sizes = new Pelvira.Engine.DataTable();
			foreach (string column in new[] { "Designation", "strStandard", "massa", "L" })
				sizes.Columns.Add(new DBTableColumnInfo { strName = column, lValueType = column.Length == 1 || column == "massa" ? 1 : 0 });
			sizes.Rows.Add(new object[] { "20Б1", "ГОСТ 26020-83", 22.4, 1000.0 });
			Pelvira.Engine.DataTable.Of(standardBeam).Add(sizes);
			try
			{
				// masses in tonnes rounded up to three places, a column for each type of part, totals of the rounded masses
				McParamManager.SetParam(3, 33101);
				McParamManager.SetParam(2, 30044);
				PlaceProfile(false, "0,0", "6000,0");
				PlaceProfile(true, "500,500");
				// stCreateSpecification's body; the table's place not answered, the table goes
				Action specify = () => new KmSpecTable().ShowUpdatedTable(KmProject.GetCurrent().GetActiveGroup(), (KmGroup)null, false);
				RunBehindTheGate(specify, CommandLineWindow.Escape);
				Assert.Empty(Placed<McTable>());
				RunBehindTheGate(specify, "500,500");
				McTable table = Placed<McTable>().Single();
				Assert.Equal(new[] { "Балки", "Колонны" }, new[] { table[3, 4].Value, table[3, 5].Value });
				Assert.Equal(new[] { "ГОСТ 26020-83", "I20Б1", "1", "0.135", "0.068", "0.203" }, new[] { 0, 2, 3, 4, 5, 6 }.Select(column => table[5, column].Value));
				Assert.Equal(new[] { McKM.Resources.Strings.Tbl_AllProfiles, "0.203" }, new[] { table[7, 0].Value, table[7, 6].Value });
				// stUpdateSpecification's body: the table is filled again in place, its column captions
				// kept and its last row the last numbered one (a table without footer rows)
				string caption = table[2, 0].Value;
				RunBehindTheGate(specify);
				table = Placed<McTable>().Single();
				Assert.Equal(new[] { caption, "6" }, new[] { table[2, 0].Value, table[table.Rows.Count - 1, 3].Value });
			}
			finally
			{
				DataService.Delete(standardBeam);
			}
		}
	}
}
