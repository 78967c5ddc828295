using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using BimChecking.Tests;
using DalmeDex.CheckIM;
using McBimChecking;
using McBimChecking.C3DNetWrapper.CheckReport;
using Newtonsoft.Json;
using Pelvira;
using Pelvira.Bim;
using Pelvira.BimAccess;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Xunit;

namespace DalmeDex.Tests
{
	/// <summary>
	/// The check panel's rules and reports, as its code (CheckIMWindow) makes, sends, stores and reads
	/// them: the panel itself is WPF, which does not run here.
	/// </summary>
	[Collection("host")]
	public class CheckIMTests
	{
		private static readonly string Bin = Path.GetDirectoryName(typeof(CheckIMTests).Assembly.Location);

		/// <summary>The root folder with a folder, and a rule of a type with its parameters in the folder.</summary>
		private static JsRuleQuery Tree(out JsRuleQuery folder, out JsRuleQuery rule, string type, params string[] values)
		{
			var root = new JsRuleQuery { Name = "Все правила", IsFolder = true };
			folder = new JsRuleQuery { Name = "walls", IsFolder = true, Parent = root };
			rule = new JsRuleQuery { Name = "fire rating", Type = type, Parent = folder };
			foreach (string value in values)
				rule.Parameters.Add(new JsRuleQueryParameter("parameter", "string") { Value = value });
			root.Childs.Add(folder);
			folder.Childs.Add(rule);
			return root;
		}

		/// <summary>Writes a JSON text in the drawing as the panel does: one string in a version 1.0 block.</summary>
		private static void Write(McDocument document, string name, object value)
		{
			byte[] rawData = null;
			McStream stream = new McStream();
			Assert.True(stream.PutVersion(1, 0) && stream.PutString(JsonConvert.SerializeObject(value)) && stream.WriteVersionBlockEnd() && stream.GetRawData(out rawData));
			document.WriteBynaryData(name, rawData);
		}

		private static T Read<T>(McDocument document, string name)
		{
			McStream stream = McStream.FromRawData(document.ReadBynaryData(name));
			short major, minor;
			string json = null;
			Assert.True(stream.ReadVersionBlockStart(out major, out minor) && stream.GetString(out json) && stream.ReadVersionBlockEnd());
			return JsonConvert.DeserializeObject<T>(json);
		}

		/// <summary>
		/// A rule's unresolved entries count in the folders above it; a rule reset (as a deleted one is) takes
		/// them back. The panel's bindings hear each change of a folder's count and edit mode.
		/// </summary>
		[Fact]
		public void UnresolvedCountsOfARuleReachItsFolders()
		{
			JsRuleQuery folder, rule;
			JsRuleQuery root = Tree(out folder, out rule, "ValueOfStringAttribute");
			var heard = new List<string>();
			Assert.IsAssignableFrom<INotifyPropertyChanged>(folder).PropertyChanged += (sender, e) => heard.Add(e.PropertyName);
			rule.UnresolvedIssuesCount += 3;
			rule.UnresolvedIssuesCount -= 1;
			Assert.Equal(new[] { 2, 2, 2 }, new[] { rule, folder, root }.Select(r => r.UnresolvedIssuesCount));
			rule.UnresolvedIssuesCount = 0;
			Assert.Equal(0, root.UnresolvedIssuesCount);
			folder.IsFolderEditMode = true;
			Assert.Equal(new[] { "UnresolvedIssuesCount", "UnresolvedIssuesCount", "UnresolvedIssuesCount", "IsFolderEditMode" }, heard);
		}

		/// <summary>
		/// A rule of the tree checked through the host's BIM access with the check tool loaded: its report
		/// under the rule's Guid, an entry resolved, the tree and the reports kept in the drawing and read
		/// back as the panel does when the drawing is activated.
		/// </summary>
		[Fact]
		public void RuleIsCheckedAndTheReportsAreKeptInTheDrawing()
		{
			NativeHost.Start();
			NativeHost.LoadPlugin(Path.Combine(Bin, "McBimChecking.dll"));
			Database.NewDocument("Drawing1.dwg");
			IfcModel model = new IfcModel();
			int[] walls = new[] { "EI 60", "EI 30", "REI 90" }.Select(rating =>
			{
				int wall = model.Box("IFCWALL", new double[] { 0, 0, 0 }, new double[] { 1, 1, 1 });
				model.Set("IFCPROPERTYSET", "Pset_WallCommon", new[] { $"IFCPROPERTYSINGLEVALUE('FireRating',$,IFCLABEL('{rating}'),$)" }, wall);
				return wall;
			}).ToArray();
			string path = Path.Combine(Path.GetTempPath(), "checkim-" + Guid.NewGuid() + ".ifc");
			model.Write(path);
			try
			{
				JsRuleQuery folder, rule;
				JsRuleQuery root = Tree(out folder, out rule, "ValueOfStringAttribute", "Pset_WallCommon.FireRating", "^EI", "true");
				// the panel sends one rule at a time, with the files that the drawing imported
				JsRuleRoot rules = new JsRuleRoot();
				rules.rules.Add(rule);
				McBimAccess access = McDynamicBimAccess.GetAccess();
				McDocument document = McDocument.ActiveDocument;
				Assert.True(access.ImportIFC(path, false));
				JsModelRoot models = new JsModelRoot();
				foreach (string keyPath in access.GetImportedIfcPaths(document.ID))
					models.models.Add(new JsModelQuery { Filepath = keyPath, FileHash = access.GetImportedIfcHash(document.ID, keyPath) });
				JsReport report = JsonConvert.DeserializeObject<JsReport>(access.CheckModel(JsonConvert.SerializeObject(models), JsonConvert.SerializeObject(rules)));
				report.Guid = rule.Guid;
				Assert.Equal(new[] { walls[0], walls[1] }.Select(IfcModel.GlobalId), report.Check.Entries.SelectMany(e => e.LeftObjects).OrderBy(g => g));
				rule.UnresolvedIssuesCount = report.Checks.SelectMany(c => c.Entries).Count(e => !e.IsResolved);
				report.Check.Entries[0].IsResolved = true;
				rule.UnresolvedIssuesCount--;
				Assert.NotNull(report.Check.Entries[0].ResolveDate);

				rule.IsSelected = true;
				Write(document, "IfcCheckModelRulesScriptStorage", new JsRuleRoot { rules = new ObservableCollection<JsRuleQuery> { root } });
				Write(document, "IfcCheckModelReportsStorage", new Dictionary<Guid, JsReport> { { report.Guid, report } });

				JsRuleQuery readRoot = Read<JsRuleRoot>(document, "IfcCheckModelRulesScriptStorage").rules.Single();
				JsRuleQuery readRule = readRoot.Childs.Single().Childs.Single();
				Assert.True(readRoot.IsFolder && readRoot.Childs.Single().IsFolder && !readRule.IsFolder);
				Assert.Equal(rule.Guid, readRule.Guid);
				Assert.Equal(new[] { "Pset_WallCommon.FireRating", "^EI", "true" }, readRule.Parameters.Select(p => p.Value));
				Assert.Equal(1, readRule.UnresolvedIssuesCount);
				Assert.False(readRule.IsSelected);
				JsReport readReport = Read<Dictionary<Guid, JsReport>>(document, "IfcCheckModelReportsStorage")[rule.Guid];
				Assert.Equal(new[] { true, false }, readReport.Check.Entries.Select(e => e.IsResolved));
				Assert.Equal(report.Check.Entries[0].ResolveDate, readReport.Check.Entries[0].ResolveDate);
			}
			finally
			{
				McDynamicBimAccess.GetAccess().RemoveIFC(path);
				File.Delete(path);
			}
		}

		/// <summary>
		/// A rule's type chosen from the check tool's template, as the panel does: the rule takes the
		/// type's object lists and copies of its parameters, whose values are checked by their type.
		/// </summary>
		[Fact]
		public void NewRuleTakesTheParametersOfItsTypeFromTheTemplate()
		{
			NativeHost.Start();
			NativeHost.LoadPlugin(Path.Combine(Bin, "McBimChecking.dll"));
			JsRuleQueryTemplate template = JsonConvert.DeserializeObject<List<JsRuleQueryTemplate>>(McDynamicBimAccess.GetAccess().GetIfcCheckingRulesTemplate())
				.Single(t => t.SysName == "PointOnLine");
			var rule = new JsRuleQuery { Name = "on the axis", Type = template.SysName, IsSingleObjectList = template.IsSingleObjectList };
			// the panel's copy of each parameter (its Utils class is internal)
			var createObjectCopy = typeof(JsRuleQueryTemplate).Assembly.GetType("DalmeDex.Utils").GetMethod("CreateObjectCopy");
			foreach (JsRuleQueryParameter parameter in template.Parameters)
				rule.Parameters.Add((JsRuleQueryParameter)createObjectCopy.Invoke(null, new object[] { parameter }));
			Assert.True(rule.IsSingleObjectList);
			Assert.Equal(template.Parameters.Select(p => p.Name + " " + p.DataType + " " + p.Value), rule.Parameters.Select(p => p.Name + " " + p.DataType + " " + p.Value));
			rule.Parameters[0].Value = "x";
			Assert.Equal("0", template.Parameters[0].Value);
			Assert.False(rule.Parameters[0].IsValueValid);
			Assert.Equal("Value is not double", ((IDataErrorInfo)rule.Parameters[0])["Value"]);
		}

		/// <summary>
		/// The rules exported to a JSON file and imported, as the panel does: the objects and types
		/// each rule checks, its state and counts are kept; once the panel has given each rule its
		/// parent again, an entry resolved lowers every level.
		/// </summary>
		[Fact]
		public void ImportedRulesKeepTheirObjectsAndCounts()
		{
			JsRuleQuery folder, rule;
			JsRuleQuery root = Tree(out folder, out rule, "MinDistance", "100");
			rule.ObjectIdsLeft.Add("a.ifc", new HashSet<int> { 5, 7 });
			rule.ObjectIdsRight.Add("b.ifc", new HashSet<int> { 9 });
			rule.ObjectIfcTypesLeft.Add("Стены");
			rule.IsEnabled = false;
			rule.UnresolvedIssuesCount = 2;
			rule.CheckDoneStatus = false;

			string json = JsonConvert.SerializeObject(new ObservableCollection<JsRuleQuery> { root }, Formatting.Indented);
			JsRuleQuery readRoot = JsonConvert.DeserializeObject<ObservableCollection<JsRuleQuery>>(json).Single();
			JsRuleQuery readFolder = readRoot.Childs.Single();
			JsRuleQuery readRule = readFolder.Childs.Single();
			Assert.Equal(new[] { 5, 7 }, readRule.ObjectIdsLeft["a.ifc"].OrderBy(i => i));
			Assert.Equal(new[] { 9 }, readRule.ObjectIdsRight["b.ifc"]);
			Assert.Equal(new[] { "Стены" }, readRule.ObjectIfcTypesLeft);
			Assert.Empty(readRule.ObjectIfcTypesRight);
			Assert.False(readRule.IsEnabled);
			Assert.False(readRule.CheckDoneStatus);
			Assert.Equal(new[] { 2, 2, 2 }, new[] { readRule, readFolder, readRoot }.Select(r => r.UnresolvedIssuesCount));

			readFolder.Parent = readRoot;
			readRule.Parent = readFolder;
			readRule.UnresolvedIssuesCount--;
			Assert.Equal(new[] { 1, 1, 1 }, new[] { readRule, readFolder, readRoot }.Select(r => r.UnresolvedIssuesCount));
		}

		/// <summary>
		/// An entry resolved and unresolved again loses its date, and the rule's count and status
		/// follow as the panel sets them; the reports exported keep their entries, objects and notes.
		/// </summary>
		[Fact]
		public void UnresolvedEntryLosesItsDateAndReportsAreExported()
		{
			JsRuleQuery folder, rule;
			Tree(out folder, out rule, "MinDistance", "100");
			var check = new JsReportCheck("distance", "min distance") { Parameters = "[MinDistance]=\"100\"" };
			check.Entries.Add(new JsReportCheckEntry("42.5", new List<string> { IfcModel.GlobalId(3) }, null) { Note = "agreed" });
			var report = new JsReport { Guid = rule.Guid };
			report.Checks.Add(check);
			rule.UnresolvedIssuesCount = 1;

			JsReportCheckEntry entry = check.Entries[0];
			entry.IsResolved = true;
			rule.UnresolvedIssuesCount--;
			rule.CheckDoneStatus = rule.UnresolvedIssuesCount == 0;
			Assert.True(rule.CheckDoneStatus);
			entry.IsResolved = false;
			rule.UnresolvedIssuesCount++;
			rule.CheckDoneStatus = rule.UnresolvedIssuesCount == 0;
			Assert.Null(entry.ResolveDate);
			Assert.Equal(new bool?[] { false, null }, new[] { rule.CheckDoneStatus, folder.CheckDoneStatus });

			string json = JsonConvert.SerializeObject(new Dictionary<Guid, JsReport> { { report.Guid, report } }.Values, Formatting.Indented);
			JsReportCheck readCheck = JsonConvert.DeserializeObject<List<JsReport>>(json).Single(r => r.Guid == rule.Guid).Check;
			Assert.Equal(new[] { "distance", "min distance", check.Parameters }, new[] { readCheck.Name, readCheck.Description, readCheck.Parameters });
			JsReportCheckEntry readEntry = readCheck.Entries.Single();
			Assert.Equal(new[] { "42.5", IfcModel.GlobalId(3), "agreed" }, new[] { readEntry.Output, readEntry.LeftObjects.Single(), readEntry.Note });
			Assert.Empty(readEntry.RightObjects);
			Assert.False(readEntry.IsResolved);
		}
	}
}
