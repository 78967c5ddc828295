/*
 * Each test restarts the shared host through Host.Start, which loads the plug-in, resets the
 * database and data service and opens a new drawing. It then runs one command by name through
 * Host.Run with typed answers. Host.Run hands each visible modal dialog once to the lambda, closes
 * any dialog the lambda leaves open, and returns the printed text. The checks look at that text,
 * at the drawing's objects, or at state captured in the lambda. The "host" collection keeps these
 * classes from running at the same time on the one static host.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Engine;
using Pelvira.Geometry;
using Pelvira.Symbols.Tables;
using Xunit;

namespace Renlelia.Tests
{
	[Collection("host")]
	public class CommandTests
	{
		public CommandTests()
		{
			Host.Start();
		}

		[Fact]
		public void LoadjsRunsTheChosenScriptWhoseConsoleGoesToTheDebugOutput()
		{
			string script = Path.Combine(Path.GetTempPath(), "renlelia-loadjs.js");
			File.WriteAllText(script, "console.log('sum', 2 + 3);");
			// The only dialog handled is the file dialog, answered with the script path;
			// console.log joins its arguments with a space, so 'sum', 5 prints "sum 5".
			string printed = Host.Run("loadjs", "", form => Host.ChooseFile(form, script));
			Assert.Contains("sum 5", printed);
		}

		[Fact]
		public void TexteditOpensARichTextFileInItsEditorAndDisposesItWhenClosed()
		{
			string file = Path.Combine(Path.GetTempPath(), "renlelia-textedit.rtf");
			File.WriteAllText(file, @"{\rtf1 Hello text\par}");
			string text = null;
			Form editor = null;
			Host.Run("TEXTEDIT", "", form =>
			{
				// ChooseFile returns true only for a dialog with a "File name:" label; the file
				// dialog is handled and left, and the editor arrives later as a separate form.
				if (Host.ChooseFile(form, file))
					return;
				// Kept so that, after Run returns, the test can check that the editor was
				// disposed.
				editor = form;
				form.Controls.OfType<ToolStrip>().First().Items.Cast<ToolStripItem>().First(i => i.Name == "openButton").PerformClick();
				text = Host.Find<Control>(form, "richEdit1").Text;
			});
			Assert.Contains("Hello text", text);
			// the editor's caret thread runs until the editor is disposed: the host could not end
			Assert.True(editor.IsDisposed);
		}

		[Fact]
		public void NmtablePlacesATableOfTheSizeAsked()
		{
			// The typed "10,20" answers the insertion point, which is checked as the table origin
			// (10, 20, 0).
			Host.Run("NMTABLE", "10,20\n", form =>
			{
				// Taken in control order: the first spinner sets the column count and the second
				// the row count, as the asserts on 2 and 4 show.
				NumericUpDown[] sizes = form.Controls.OfType<NumericUpDown>().ToArray();
				sizes[0].Value = 2;
				sizes[1].Value = 4;
				((Button)form.AcceptButton).PerformClick();
			});
			// Single works because Host.Start began a fresh drawing, so the only table is the one
			// the command placed.
			McTable table = Database.Active.Objects.Select(o => o.Managed).OfType<McTable>().Single();
			Assert.Equal(2, table.Columns.Count);
			Assert.Equal(4, table.Rows.Count);
			Assert.Equal(new Point3d(10, 20, 0), table.Origin);
		}

		[Fact]
		public void ShowPropertiesTellsThePickedPropertyOfTheObject()
		{
			DbLine line = new LineSeg3d(Point3d.Origin, new Point3d(1, 0, 0));
			line.DbEntity.AddToCurrentDocument();
			line.DbEntity.ObjectProperties["Mark"] = "M1";
			// Host.Handle writes the object's handle in hex, the form the pick prompt reads.
			string printed = Host.Run("showProperties", Host.Handle(line.ID) + "\n", form =>
			{
				ListBox list = form.Controls.OfType<ListBox>().Single();
				list.SelectedItem = list.Items.Cast<McProperty>().First(p => p.Name == "Mark");
				((Button)form.AcceptButton).PerformClick();
			});
			Assert.Contains("(Mark) = \"M1\"", printed);
		}

		[Fact]
		public void ShowPropertiesWithNothingPickedEndsWithoutAForm()
		{
			bool shown = false;
			// An empty answer picks nothing; the lambda only records whether any modal form
			// appeared.
			string printed = Host.Run("showProperties", "\n", form => shown = true);
			Assert.DoesNotContain("Exception", printed);
			Assert.False(shown);
		}
	}
}
