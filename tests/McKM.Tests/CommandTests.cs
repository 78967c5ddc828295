using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Pelvira.Engine;
using Pelvira.Symbols.Tables;
using Xunit;

namespace McKM.Tests
{
	/// <summary>Each command group of McKM run by name from the host stand-in.</summary>
	[Collection("host")]
	public class CommandTests : Host
	{
		/// <summary>The managed objects of a class in the drawing.</summary>
		private static T[] Objects<T>()
		{
			return Database.Active.Objects.Select(o => o.Managed).OfType<T>().ToArray();
		}

		[Theory]
		[InlineData("stFence", false)]                // place KM objects
		[InlineData("stIns3dJoint", false)]           // joints
		[InlineData("stCutByPlane", false)]           // cut and modify
		[InlineData("stAdd3dView", false)]            // drawing views
		[InlineData("MakeAsmFromObj", false)]         // assemblies: its switch is off when run by name
		[InlineData("stCreateSpecification", false)]  // specs and reports
		[InlineData("stRfGrid", true)]                // reinforcement
		[InlineData("stCreateFcGrid", false)]         // facade
		public void EachGroupsLicensedCommandStopsAtItsGate(string command, bool reinforcement)
		{
			int objects = Database.Active.Objects.Count();
			Assert.True(Run(command, out string printed, "0,0", "100,0"));
			Assert.Equal((reinforcement ? McKM.Resources.Strings.RfNotLicensed : McKM.Resources.Strings.KmNotLicensed) + Environment.NewLine, printed);
			Assert.Equal(objects, Database.Active.Objects.Count());
		}

		[Fact]
		public void TheProjectManagersCommandStopsAtItsWpfTypesUnderMono()
		{
			Assert.True(Run("stProjectManagerExecuteCommand", out string printed));
			Assert.Contains("PresentationFramework", printed);
			Assert.True(Run("stBeam", out printed));
			Assert.Contains(McKM.Resources.Strings.KmNotLicensed, printed);
		}

		[Fact]
		public void StTableTestPlacesBothTablesWithTheirHeadings()
		{
			Assert.True(Run("stTableTest", out string printed, "10,20", "200,20"));
			McTable[] tables = Objects<McTable>();
			Assert.Equal(2, tables.Length);
			Assert.Equal("Наименования\nпрофиля,\nГОСТ, ТУ", tables[0][0, 0].Value);
			Assert.Equal("1", tables[0][3, 3].Value);
			Assert.Equal("Марка\nэл-та", tables[1][0, 0].Value);
		}

		[Fact]
		public void TestTableExtPlacesTheTableItReadBack()
		{
			Assert.True(Run("test_tableExt", out string printed));
			Assert.Equal("AAA", Objects<McTableExt>().Single().Table[0, 0].Value);
		}

		[Fact]
		public void StTestBlockWithNothingSelectedIsCancelledAfterTheNewProjectIsMade()
		{
			Assert.True(Run("stTestBlock", out string printed));
			Assert.Contains("Cancelled", printed);
			Assert.DoesNotContain("Exception", printed);
		}

		[Fact]
		public void DbgSEOpensTheSectionEditorThatSavesItsNewSection()
		{
			string path = CompositeSectionsStore.DefaultPath;
			File.Delete(path);
			EventHandler idle = null;
			idle = (sender, e) =>
			{
				Form form = Application.OpenForms.OfType<DbgSectionEditor>().FirstOrDefault(f => f.Visible);
				if (form == null)
					return;
				Application.Idle -= idle;
				((Button)form.Controls.Find("buttonNewSection", true).Single()).PerformClick();
				((Button)form.Controls.Find("buttonSave", true).Single()).PerformClick();
				form.Close();
			};
			Application.Idle += idle;
			try
			{
				Assert.True(Run("dbgSE", out string printed));
				Assert.Contains("Новое сечение 1", File.ReadAllText(path));
			}
			finally
			{
				Application.Idle -= idle;
				File.Delete(path);
			}
		}

		[Fact]
		public void StGlobalFlagTakesAWholeNumberAndKeepsItsValueWhenCancelled()
		{
			try
			{
				Assert.True(Run("stGlobalFlag", out string printed, "x", "2"));
				Assert.Contains("A whole number is asked.", printed);
				Assert.True(KMHelper.s_bGloobalFlag);
				NativeHost.Input = new StringReader("");
				Assert.True(NativeHost.RunCommand("stGlobalFlag"));
				Assert.True(KMHelper.s_bGloobalFlag);
			}
			finally
			{
				KMHelper.s_bGloobalFlag = false;
			}
		}
	}
}
