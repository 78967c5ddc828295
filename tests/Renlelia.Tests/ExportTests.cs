/*
 * These tests run the export commands against a specification file. The file is written to a
 * temporary folder and named by a document parameter. Specification sets that parameter and either
 * writes or deletes the file, so each test decides whether a specification exists. One test places
 * a table with a header row and a data row. The other reads the captured text of the settings
 * dialog.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Pelvira.AplicationServices;
using Pelvira.Symbols.Tables;
using Xunit;

namespace Renlelia.Tests
{
	[Collection("host")]
	public class ExportTests
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "renlelia-export");

		public ExportTests()
		{
			Host.Start();
			Directory.CreateDirectory(folder);
		}

		/// <summary>The export specification named by the document's parameter.</summary>
		private string Specification(bool exists)
		{
			// The specification's folder is found by its last backslash: the path is written as on Windows.
			string path = folder + "\\export.xml";
			// Deleted first, so Specification(false) leaves no file even if an earlier test wrote
			// one.
			File.Delete(path);
			if (exists)
				File.WriteAllText(path, "<DOCS><msWordDocuments template=\"template.doc\"><msDocument idDoc=\"7\" docName=\"part7.doc\"/></msWordDocuments></DOCS>");
			McParamManager.SetParam(new List<string> { path }, MpcDocumentParam.ExportSpecificationName);
			return path;
		}

		[Fact]
		public void ExpbuildspecReadsTheTableByTheSpecificationAndEndsWhereWordIsNotInstalled()
		{
			Specification(true);
			McTable table = new McTable();
			table.Columns.AddRange(0, 4);
			table.Rows.AddRange(0, 2);
			// Row 0 holds the column names and row 1 holds one data record, written cell by cell
			// below.
			string[] header = { "UIDTEXTREF", "ITEM", "PARTIDA", "UN" }, row = { "7", "1", "A", "pcs" };
			for (int c = 0; c < 4; c++)
			{
				table[0, c].Value = header[c];
				table[1, c].Value = row[c];
			}
			table.DbEntity.AddToCurrentDocument();

			// No handler is passed, so Host.Run closes any dialog the command opens.
			string printed = Host.Run("expbuildspec", Host.Handle(table.ID) + "\n");
			Assert.Contains("Microsoft Word may be not installed", printed);
		}

		[Fact]
		public void SetexpbuildspecWithoutASpecificationShowsTheSettingsToFillIn()
		{
			Specification(false);
			string shown = null;
			// The texts of the dialog's top-level controls are joined with "|", so the message and
			// the column names can be searched in one string.
			Host.Run("setexpbuildspec", "", form => shown = string.Join("|", form.Controls.Cast<Control>().Select(c => c.Text)));
			Assert.Contains("No export specification file was found", shown);
			Assert.Contains("ITEM", shown);
		}
	}
}
