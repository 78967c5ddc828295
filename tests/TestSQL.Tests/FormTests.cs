/*
 * Drives the resource-filter form through Driven against small SQLite bases written per test. It
 * then checks the .cmd scripts written into out/, their copy lines as read back by Copies, and the
 * test files grouped under ini/. A script's name joins the filled criteria with the base name: a
 * leading '-' marks a negated combo and 'b1xb2' the union of two bases. Each test uses a fresh
 * Driven, so its working folder, bases and outputs are removed afterwards.
 */
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TestSQL.Tests
{
	public class FormTests
	{
		// Resources: id, name, file, standards, standards of architecture, views, only 3D.
		static readonly object[][] resources =
		{
			new object[] { 1, "Bolt M10", "bolt.png", "GOST#ISO", "", "MC2D#MC3D", 0 },
			new object[] { 2, "Nut M10", "nut.png", "GOST", "", "MC2D", 1 },
			new object[] { 3, "Nut M12", "nut12.png", "DIN", "", "MC3D", 0 },
			new object[] { 4, "Washer", "washer.png", "GOST", "ISO_ARCH", "MC2D", 0 },
			new object[] { 5, "Beam", "beam.png", "SPDS", "", "MC2D", 0 },
		};

		// the resource of base 2
		static readonly object[] bolt8 = { 7, "Bolt M8", "bolt8.png", "GOST", "", "MC2D", 0 };

		[Fact]
		public void RunWritesTheScriptOfTheFilterAndItsCount()
		{
			using (var form = new Driven())
			{
				form.Base("b1", false, resources);
				form.Text("txtName", "Bolt#Nut");
				form.Choose("cmbGOST", 1);
				form.Choose("cmbMC2D", 1);
				form.Text("txtNameOr", "Washer");
				form.Choose("cmbMC3DOR", 1);
				form.Run();
				const string script = "Name_NameOr_GOST_MC2D_MC3DOR_b1";
				// Only Bolt M10 passes. Washer fails the name Bolt#Nut, and Nut M12 and Beam lack
				// GOST. Nut M10 is GOST and MC2D, but it matches neither alternative of the OR tab
				// (name Washer or view MC3D).
				Assert.Equal(new[] { "bolt.png" }, form.Copies(script));
				var lines = File.ReadAllLines(Path.Combine(form.Folder, "out", script + ".cmd"));
				// The destination is the output folder joined with a forward slash, and the last
				// line switches the console code page.
				Assert.Equal($"copy \"bolt.png\" \"{form.Folder}/out\"", lines[0]);
				Assert.Equal("CHCP 1251", lines.Last());
				// No script with an empty name is left in the working folder.
				Assert.False(File.Exists(".cmd"));
				using (var connection = new SQLiteConnection("Data Source=UnionBase.sqlite"))
				{
					connection.Open();
					// The count table of UnionBase.sqlite gets a single row here: the script's
					// path and the number of resources it found, 1.
					var reader = new SQLiteCommand("select filename, kol from count", connection).ExecuteReader();
					Assert.True(reader.Read());
					Assert.EndsWith(script, reader.GetString(0));
					Assert.Equal(1, reader.GetInt32(1));
					Assert.False(reader.Read());
				}
			}
		}

		[Fact]
		public void LanguageAndResourceCombosListTheColumnsOfTheBase()
		{
			using (var form = new Driven())
			{
				form.Base("b1", false);
				form.Text("cmbLang", "Label");
				form.Click("cmbLang_KeyUp", new KeyEventArgs(Keys.L));
				// The same typed text lists only Label in the language combo, but both Label and
				// Label_U in the resource combo, taken from the columns of table R.
				Assert.Equal(new[] { "Label" }, form.Get<ComboBox>("cmbLang").Items.Cast<string>());
				form.Text("cmbResource", "Label");
				form.Click("cmbResource_KeyUp", new KeyEventArgs(Keys.L));
				Assert.Equal(new[] { "Label", "Label_U" }, form.Get<ComboBox>("cmbResource").Items.Cast<string>());
				Assert.Empty(form.Messages);
			}
		}

		[Fact]
		public void MissingBaseFileIsReported()
		{
			using (var form = new Driven())
			{
				var missing = Path.Combine(form.Folder, "missing", "b1.sqlite");
				form.Set("basefilename", missing);
				form.Text("txtBase", missing);
				form.Click("cmbLang_KeyUp", new KeyEventArgs(Keys.L));
				// A base in a folder that does not exist yields exactly one message carrying the
				// SQLite error, and the combo stays empty.
				Assert.Contains("unable to open database file", Assert.Single(form.Messages));
				Assert.Empty(form.Get<ComboBox>("cmbLang").Items);
			}
		}

		[Fact]
		public void TestsAreGroupedEditedDeletedAndTheRunKeepsTheChoices()
		{
			using (var form = new Driven())
			{
				Directory.CreateDirectory("ini");
				File.WriteAllText("ini/t1.sql", "select 1");
				File.WriteAllText("ini/t1.cfg", "");
				form.Text("txtGroup", "G");
				form.Click("btnCreateGroup_Click");
				Assert.True(Directory.Exists("ini/G"));

				// the tree as btnChooseFile_Click lists the folder ini
				var tree = form.Get<TreeView>("treeTest");
				// Called with the .sql path, this makes a node that is then found under the key
				// 'ini'.
				form.Call("AppendToTree", tree, Path.Combine(form.Folder, "ini", "t1.sql"));
				tree.SelectedNode = tree.Nodes["ini"].Nodes[0];
				form.Text("cmbGroups", "ini\\G");
				form.Click("btnGroupJoin_Click");
				// Joining with cmbGroups set to ini\G puts the selected test into that group's
				// folder.
				Assert.True(File.Exists("ini/G/t1.sql"));

				// "Изменить" puts the selected test's name after the text of the name field
				form.Text("txtTest", "G\\");
				form.Click("btnEditTest_Click");
				Assert.Equal("G\\t1.sql", form.Get<TextBox>("txtTest").Text);
				form.Click("btnDelete_Click");
				Assert.False(File.Exists("ini/G/t1.sql"));

				// "Удалить из группы" on a right-clicked group deletes its checked tests
				tree.Nodes["ini"].Nodes[0].Checked = true;
				// The right click on the 'ini' node picks it as the group that
				// toolDeleteGroup_Click acts on.
				form.Click("treeTest_NodeMouseClick", new TreeNodeMouseClickEventArgs(tree.Nodes["ini"], MouseButtons.Right, 1, 0, 0));
				form.Click("toolDeleteGroup_Click");
				Assert.False(File.Exists("ini/t1.sql"));
				// The checked test goes both from disk and from the tree.
				Assert.Empty(tree.Nodes["ini"].Nodes);

				// "Запустить выбранные тесты" clears the values and keeps the radio choices
				form.Check("rbtnALL_MECH");
				form.Text("txtName", "Bolt");
				form.Click("btnRun_Click");
				// txtName is emptied, while rbtnALL_MECH, checked before the run, and rbtnView
				// both stay checked.
				Assert.Equal("", form.Get<TextBox>("txtName").Text);
				Assert.True(form.Get<RadioButton>("rbtnALL_MECH").Checked);
				Assert.True(form.Get<RadioButton>("rbtnView").Checked);
			}
		}

		[Fact]
		public void GroupsOfStandardsFindAnyMemberAndStandardsAreWholeNames()
		{
			using (var form = new Driven())
			{
				form.Base("b1", false, resources);
				form.Check("rbtnALL_ARCH");
				form.Run();
				// ALL_ARCH matches any of its standards: Washer through ISO_ARCH in the
				// architecture column, and Beam through SPDS.
				Assert.Equal(new[] { "washer.png", "beam.png" }, form.Copies("ALL_ARCH_b1"));
				form.Check("rbtnALL_FOREIGN");
				form.Run();
				// ALL_FOREIGN finds ISO in Bolt's GOST#ISO, DIN in Nut M12 and ISO_ARCH in Washer.
				// The GOST-only nut and the SPDS beam are left out.
				Assert.Equal(new[] { "bolt.png", "nut12.png", "washer.png" }, form.Copies("ALL_FOREIGN_b1"));
				form.Check("rbtnStandarts");
				form.Choose("cmbIS", 1);
				form.Run();
				// IS is not found inside ISO, because standards match only as whole names.
				Assert.Empty(form.Copies("IS_b1"));
				form.Choose("cmbIS", 0);
				form.Choose("cmbGOST", 2);
				form.Run();
				// Index 2 negates the choice and selects resources without GOST, which also leaves
				// out Bolt's GOST#ISO.
				Assert.Equal(new[] { "nut12.png", "beam.png" }, form.Copies("-GOST_b1"));
			}
		}

		[Fact]
		public void ViewsFlagsAndAlternativesOfTheOrTab()
		{
			using (var form = new Driven())
			{
				form.Base("b1", false, resources);
				form.Choose("cmbMC3D", 2);
				form.Run();
				// The same negation on the views column keeps every resource without MC3D.
				Assert.Equal(new[] { "nut.png", "washer.png", "beam.png" }, form.Copies("-MC3D_b1"));
				// without "Исполнения" the views choose nothing
				form.Check("rbtn3DMODELS");
				form.Choose("cmbOnly3d", 1);
				form.Run();
				// With rbtn3DMODELS checked, the -MC3D choice drops out of the script name. Only
				// Only3D = 1 filters, which leaves Nut M10.
				Assert.Equal(new[] { "nut.png" }, form.Copies("Only3D_b1"));
				form.Choose("cmbOnly3d", 0);
				form.Choose("cmbDINOR", 1);
				form.Choose("cmbSPDSOR", 1);
				form.Run();
				// Two OR-tab standards act as alternatives: DIN or SPDS.
				Assert.Equal(new[] { "nut12.png", "beam.png" }, form.Copies("DINOR_SPDSOR_b1"));
			}
		}

		[Fact]
		public void TwoBasesWriteTheirUnionAndEachBase()
		{
			using (var form = new Driven())
			{
				form.Base("b1", false, resources);
				form.Base("b2", true, bolt8);
				form.Text("txtName", "Bolt");
				form.Run();
				// The union script lists base 1's matches before base 2's, and each base also gets
				// its own script.
				Assert.Equal(new[] { "bolt.png", "bolt8.png" }, form.Copies("Name_b1xb2"));
				Assert.Equal(new[] { "bolt.png" }, form.Copies("Name_b1"));
				Assert.Equal(new[] { "bolt8.png" }, form.Copies("Name_b2"));
			}
		}

		[Fact]
		public void SavedTestIsListedInItsGroupPassedBackAndRunAsItWasSaved()
		{
			using (var form = new Driven())
			{
				form.Base("b1", false, resources);
				form.Base("b2", true, bolt8);
				form.Text("txtName", "Bolt#Nut");
				form.Choose("cmbGOST", 1);
				form.Choose("cmbMC3D", 2);
				form.Run();
				var output = Path.Combine(form.Folder, "out");
				var scripts = Directory.GetFiles(output, "*.cmd").ToDictionary(Path.GetFileName, File.ReadAllText);
				// Two bases give three scripts: the union and one for each base.
				Assert.Equal(3, scripts.Count);
				Assert.True(File.Exists(Path.Combine(output, "Name_GOST_-MC3D_b1.cfg")));

				// "Сохранить тест" writes the test named "t1" into the group made and chosen
				form.Text("txtGroup", "G");
				form.Click("btnCreateGroup_Click");
				form.Choose("cmbGroups", 0);
				form.Text("txtTest", "t1");
				form.Click("btnSave_Click");
				File.WriteAllText("ini/G/lone.sql", "");
				form.Click("btnChooseFile_Click", folder: Path.Combine(form.Folder, "ini", "G"));
				var group = Assert.Single(form.Get<TreeView>("treeTest").Nodes.Cast<TreeNode>());
				// lone.sql, written outside the form, is not shown, and the group's text counts
				// only t1.sql.
				Assert.Equal("G (1)", group.Text);
				Assert.Equal("t1.sql", Assert.Single(group.Nodes.Cast<TreeNode>()).Text);

				// "Передать в параметры" after "Очистить"
				form.Click("btnClear_Click");
				form.Click("btnLoad_Click");
				Assert.Equal("Bolt#Nut", form.Get<TextBox>("txtName").Text);
				// The negated MC3D choice comes back as the combo text нет, and base 2's path is
				// restored too.
				Assert.Equal("нет", form.Get<ComboBox>("cmbMC3D").Text);
				Assert.EndsWith("b2.sqlite", form.Get<TextBox>("txtUnion").Text);

				// "Запустить выбранные тесты" runs the checked test as it was saved
				foreach (var script in scripts.Keys)
					File.Delete(Path.Combine(output, script));
				group.Nodes[0].Checked = true;
				form.Click("btnRun_Click");
				// Running the checked test rewrites every script with the same name and content.
				Assert.Equal(scripts, Directory.GetFiles(output, "*.cmd").ToDictionary(Path.GetFileName, File.ReadAllText));
			}
		}

		[Fact]
		public void RemovedBasesAndClearedViewsAreNotReadByTheNextRun()
		{
			using (var form = new Driven())
			{
				var b1 = form.Base("b1", false, resources);
				var b2 = form.Base("b2", true, bolt8);
				form.Choose("cmbM3D", 1);
				form.Choose("cmbM3DOR", 1);
				form.Click("btnClear_Click");
				// After btnClear_Click, base 1 is chosen again but base 2 is not, and no union
				// script appears.
				form.ChooseBase(b1, false);
				form.Text("txtName", "Bolt");
				form.Run();
				// "Убрать" on base 2
				form.ChooseBase(b2, true);
				form.Click("btnUnionClear_Click");
				form.Run();
				// Neither the cleared M3D choices nor the removed base 2 reach a script: both runs
				// write only Name_b1.cmd, and the second run overwrites the first.
				Assert.Equal(new[] { "Name_b1.cmd" }, Directory.GetFiles(Path.Combine(form.Folder, "out"), "*.cmd").Select(Path.GetFileName));
			}
		}

		[Fact]
		public void RunNeedsCriteriaAndAFolder()
		{
			using (var form = new Driven())
			{
				form.Base("b1", false, resources);
				form.Run();
				form.Text("txtName", "Bolt");
				form.Text("txtFolder", "");
				form.Click("btnTestRun_Click");
				// The first run, with no criteria, and the second, with no folder, each stop with
				// one message and write nothing.
				Assert.Equal(new[] { "Выберите таблицу, или заполните значениями поля, по которым надо искать ресурсы", "Укажите новую папку" }, form.Messages);
				Assert.Empty(Directory.GetFiles(Path.Combine(form.Folder, "out")));
			}
		}
	}
}
