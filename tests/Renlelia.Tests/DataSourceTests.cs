/*
 * These tests check the table data sources from the library on their own, without a command. Show
 * attaches a source to the body of a new Table, so cell FrontValues, row counts and record indexes
 * reflect the source. Formulas are entered as BackValue and read back as computed FrontValue.
 * Features are found by type and activated directly, and the returned AfterFeatureAction is
 * checked. The Excel test closes the message box that the feature opens from an Application.Idle
 * handler, because nothing else would close that modal box.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Renlelia.DataSources;
using Renlelia.DataSources.Features;
using Renlelia.Entities;
using Xunit;

namespace Renlelia.Tests
{
	[Collection("host")]
	public class DataSourceTests
	{
		public DataSourceTests()
		{
			Host.Start();
		}

		/// <summary>A data source shown by the body of a new table.</summary>
		private static Table.TableElement Show(DataSource source)
		{
			Table.TableElement table = new Table().Body;
			table.AttachDataSource(source);
			return table;
		}

		[Fact]
		public void TheRegistryListsTheSourcesThatRenleliaRegistersAtStart()
		{
			// ToDictionary throws on a duplicate DSType, so this also requires each registered
			// type to appear only once.
			var titles = DataSourcesRegistry.DataSources.ToDictionary(r => r.DSType, r => r.Title);
			Assert.Equal("Selection DataSource", titles[typeof(SelectionSetDataSource)]);
			Assert.True(titles.ContainsKey(typeof(ExcelImportDataSource)));
		}

		[Fact]
		public void SimpleSourceCellsShowTheirFormulasValuesAndItsFeaturesReshapeTheTable()
		{
			SimpleDataSource source = new SimpleDataSource(2, 2);
			Table.TableElement table = Show(source);
			// max(2; 40) is 40, plus 2 gives the FrontValue "42"; the parameters are separated by
			// ";".
			table.Cells[0, 0].Content.BackValue = "=max(2; 40)+2";
			table.Cells[0, 1].Content.BackValue = "text";
			// An unfinished formula shows an error text with the "#ERROR: " prefix instead of a
			// value.
			table.Cells[1, 0].Content.BackValue = "=2+";
			Assert.Equal("42", table.Cells[0, 0].Content.FrontValue);
			Assert.Equal("text", table.Cells[0, 1].Content.FrontValue);
			Assert.StartsWith("#ERROR: ", table.Cells[1, 0].Content.FrontValue);

			// A row inserted after the first one, then the first column removed.
			var insert = source.Features.OfType<SimpleDataSource.InsertRowFeature>().Single(f => f.Mode == SimpleDataSource.InsertRowFeatureMode.Insert);
			// Inserting after row 0 reloads the table and brings it from 2 to 3 rows; the new row
			// shown at position 1 carries record index 2.
			Assert.Equal(AfterFeatureAction.Reload, insert.Activate(new[] { 0 }));
			Assert.Equal(3, table.Rows.Count);
			Assert.Equal(2, table.Rows[1][0].RecordIndex);
			// Once column 0 is removed, the single column left shows the former cell [0,1], which
			// is why [0,0] reads "text".
			source.Features.OfType<SimpleDataSource.RemoveColumnFeature>().Single().Activate(new[] { 0 }.ToList());
			Assert.Equal(1, table.Columns.Count);
			Assert.Equal("text", table.Cells[0, 0].Content.FrontValue);
		}

		[Fact]
		public void JavaScriptSourceFillsTheTableFromItsScriptOnRecalcAndOnObjectsAppended()
		{
			// onRecalc rebuilds the table as one column and one row holding "=6*7";
			// onObjectAppended adds a row for each object added to the drawing.
			JavaScriptDataSource source = new JavaScriptDataSource(
				"function onRecalc() { table.clear(); table.columns.add(); var row = table.rows.add(); row[0].value = '=6*7'; }\r\n" +
				"function onObjectAppended(objectId) { table.rows.add()[0].value = 'appended'; }");
			Table.TableElement table = Show(source);
			source.Recalc();
			Assert.Equal(1, table.Rows.Count);
			Assert.Equal("42", table.Cells[0, 0].Content.FrontValue);

			// Adding this line to the drawing triggers onObjectAppended, which adds the second
			// row.
			DbLine line = new LineSeg3d(Point3d.Origin, new Point3d(1, 0, 0));
			line.DbEntity.AddToCurrentDocument();
			Assert.Equal(2, table.Rows.Count);
			Assert.Equal("appended", table.Cells[1, 0].Content.FrontValue);
		}

		[Fact]
		public void SelectionSourceHasARecordForEachSelectedObject()
		{
			DbLine line = new LineSeg3d(Point3d.Origin, new Point3d(1, 0, 0));
			line.DbEntity.AddToCurrentDocument();
			// With the line as the only selected object, its record shows the object id in column
			// 0 and the type name in column 1.
			McObjectManager.SelectionSet.SetSelection(line.ID);
			Table.TableElement table = Show(new SelectionSetDataSource());
			Assert.Equal(line.ID.ToString(), table.Cells[0, 0].Content.FrontValue);
			Assert.Equal("DbLine", table.Cells[0, 1].Content.FrontValue);
		}

		[Fact]
		public void ExcelImportFindsNoRunningExcelAndSaysSo()
		{
			ExcelImportDataSource source = new ExcelImportDataSource();
			string shown = null;
			// The Idle handler runs while the feature's modal message box is open; it reads the
			// box's text and closes it so that Activate can return.
			EventHandler close = (sender, e) =>
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
					if (form.GetType().Name.Contains("MessageBox"))
					{
						// Mono's message box draws its text itself: it is a string field of the form.
						shown = string.Join(" ", form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(form)));
						form.Close();
					}
			};
			Application.Idle += close;
			try
			{
				// With no running Excel found, the configuration feature asks for no further
				// action on the table.
				object after = source.Features.OfType<ConfigurationFeature>().Single().Activate(null);
				Assert.Equal(AfterFeatureAction.None, after);
			}
			finally
			{
				// Unhooked in finally so that the handler cannot close dialogs in later tests.
				Application.Idle -= close;
			}
			Assert.Contains("Microsoft Excel", shown);
			Assert.Equal(0, source.RowsCount);
		}
	}
}
