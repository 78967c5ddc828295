using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Pelvira;
using Pelvira.Architecture;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Engine;
using Pelvira.Geometry;
using Pelvira.Symbols.Tables;
using Xunit;

namespace Renlelia.Tests
{
	/// <summary>The room commands, the break of views and the catalogue filter, run by name in the host.</summary>
	[Collection("host")]
	public class RoomTests
	{
		public RoomTests()
		{
			Host.Start();
		}

		/// <summary>A closed contour of the drawing: a rectangle of the given size at the origin.</summary>
		private static McObjectId Contour(double width, double height)
		{
			Polyline3d outline = new Polyline3d(new[] { Point3d.Origin, new Point3d(width, 0, 0), new Point3d(width, height, 0), new Point3d(0, height, 0) });
			outline.SetClosed(true);
			DbPolyline contour = outline;
			Assert.True(contour.DbEntity.AddToCurrentDocument());
			return contour.ID;
		}

		/// <summary>A room of the drawing, made from a contour by convertToRooms.</summary>
		private static McRoom Room(string number, string name)
		{
			McObjectId contour = Contour(4000, 2500);
			Host.Run("convertToRooms", Host.Handle(contour) + "\n");
			McRoom room = Database.Active.Objects.Select(o => o.Managed).OfType<McRoom>().Last();
			room.Number = number;
			room.Description = name;
			return room;
		}

		[Fact]
		public void ConvertToRoomsReplacesAClosedContourByARoomOfItsArea()
		{
			McObjectId contour = Contour(4000, 2500);
			string printed = Host.Run("convertToRooms", Host.Handle(contour) + "\n");
			Assert.DoesNotContain("Exception", printed);
			McRoom room = Database.Active.Objects.Select(o => o.Managed).OfType<McRoom>().Single();
			Assert.Equal(4000 * 2500, room.Area, 6);
			Assert.Null(contour.GetObject());
		}

		[Fact]
		public void ExplroomsListsTheChosenRoomsAndPlacesTheirTable()
		{
			McRoom room = Room("101", "Office");
			int rows = 0;
			string printed = Host.Run("explrooms", Host.Handle(room.ID) + "\n5,5\n", form =>
			{
				Assert.IsType<ExplicForm>(form);
				DataGridView grid = form.Controls.OfType<DataGridView>().Single();
				rows = grid.Rows.Count;
				Assert.Equal("101", grid.Rows[0].Cells[0].Value);
				Assert.Equal("Office", grid.Rows[0].Cells[1].Value);
				((Button)form.AcceptButton).PerformClick();
			});
			Assert.DoesNotContain("Exception", printed);
			Assert.Equal(1, rows);
			McTable table = Database.Active.Objects.Select(o => o.Managed).OfType<McTable>().Single();
			Assert.Equal(2, table.Rows.Count);
			Assert.Equal("101", table[1, 0].Value);
			Assert.Equal("10.00", table[1, 2].Value.Replace(',', '.'));
			Assert.Equal(new Point3d(5, 5, 0), table.Origin);
		}

		/// <summary>No two controls that a dialog or a panel of it places (not docked) overlap; user controls in it lay out themselves.</summary>
		private static void AssertLaidOut(Control parent)
		{
			Control[] placed = parent.Controls.Cast<Control>().Where(c => c.Dock == DockStyle.None && !(c is TabPage)).ToArray();
			foreach (Control control in placed)
				foreach (Control other in placed)
					Assert.False(other != control && other.Bounds.IntersectsWith(control.Bounds), control.Name + " " + control.Bounds + " overlaps " + other.Name + " " + other.Bounds);
			foreach (Control child in parent.Controls)
				if (!(child is UserControl) && !(child is TableLayoutPanel))
					AssertLaidOut(child);
		}

		[Fact]
		public void TableroomsAndExplfloorsOpenTheirDialogsLaidOut()
		{
			McRoom room = Room("102", "Hall");
			List<Form> opened = new List<Form>();
			Action<Form> open = form =>
			{
				opened.Add(form);
				AssertLaidOut(form);
			};
			string printed = Host.Run("tablerooms", Host.Handle(room.ID) + "\n", open);
			printed += Host.Run("explfloors", Host.Handle(room.ID) + "\n", open);
			Assert.True(printed.IndexOf("Exception", StringComparison.Ordinal) < 0, printed);
			Assert.IsType<RegisterForm>(opened[0]);
			Assert.IsType<ExplicFloors>(opened[1]);
		}

		/// <summary>Types a text into a cell of the first row of a grid: into the box that the keys go to (the focus) once the cell is entered.</summary>
		private static void Type(DataGridView grid, int column, string text)
		{
			grid.CurrentCell = grid[column, 0];
			grid.EditingControl.Controls.OfType<TextBox>().Single(box => box.Focused).Text = text;
		}

		[Fact]
		public void EditOfTwoRoomsOpensTheRoomDialogWhoseFinishingTypedTableroomsTabulates()
		{
			McRoom[] rooms = { Room("104", "Office"), Room("105", "Hall") };
			string handles = string.Join(" ", rooms.Select(r => Host.Handle(r.ID))) + "\n";
			Form dialog = null;
			// the room dialog, once shown: on its finishing tab (the rooms have none yet) a finishing
			// is added, its element and finish typed and the typing ended in the next cell, then the
			// dialog is confirmed
			EventHandler<OnShowFormEventArgs> shown = (sender, e) => ((Form)sender).Shown += (form, args) =>
			{
				dialog = (Form)form;
				AssertLaidOut(dialog);
				// the Properties tab lists the rooms' parameters by the names that the dialog asks
				var properties = Host.Find<Pelvira.Controls.McsPropertyGrid.Base.McsPropertyGrid>(dialog, "propertyGrid1");
				Assert.All(new[] { "number", "description", "category", "group", "height", "draw_boundary" }, name => Assert.True(properties.SetSelectedRow(name), name));
				Control garniture = Host.Find<Control>(dialog, "garniture");
				((TabControl)garniture.Parent.Parent).SelectedTab = (TabPage)garniture.Parent;
				Host.Find<ToolStrip>(garniture, "m_toolStrip1").Items["toolStripButton1"].PerformClick();
				DataGridView finishing = Host.Find<DataGridView>(garniture, "dataGridView1");
				Type(finishing, 0, "Ceiling");
				Type(finishing, 1, "Plaster");
				finishing.CurrentCell = finishing[2, 0];
				Host.Find<Button>(dialog, "button5").PerformClick();
			};
			McRoom.OnShowForm += shown;
			string printed;
			try
			{
				printed = Host.Run("edit", handles);
			}
			finally
			{
				McRoom.OnShowForm -= shown;
			}
			Assert.True(printed.IndexOf("Exception", StringComparison.Ordinal) < 0, printed);
			Assert.IsType<RoomForm>(dialog);

			Host.TableTemplate(20670, 7003, new[] { "", "Finishing of the rooms", "", "" },
				new[] { "$HeaderFloor", "", "Finishing", "" },
				new[] { "", "$HeaderNameOrNumber", "$HeaderElementName", "$HeaderPerimeterOrSquare" },
				new[] { "", "$Section", "", "" },
				new[] { "$RowFloor", "$RowNameOrNumber", "$RowElementFurniture", "" });
			List<string> elements = null;
			printed = Host.Run("tablerooms", handles + "5,5\n", form =>
			{
				elements = Host.Find<CheckedListBox>(form, "checkedListBox1").Items.Cast<object>().Select(i => i.ToString()).ToList();
				Host.Find<Button>(form, "button5").PerformClick();
			});
			Assert.True(printed.IndexOf("Error", StringComparison.Ordinal) < 0, printed);
			Assert.Equal(new[] { "Ceiling" }, elements);
			McTable table = Database.Active.Objects.Select(o => o.Managed).OfType<McTable>().Single();
			string[] rows = Enumerable.Range(0, table.Rows.Count).Select(r => table[r, 0].Value + "|" + table[r, 1].Value).ToArray();
			Assert.Equal("Ceiling", table[2, 1].Value);
			Assert.Equal(new[] { "Hall|Plaster", "Office|Plaster" }, rows.Skip(3).ToArray());
		}

		/// <summary>A page that a plug-in adds to the room dialog, with its own tab; it keeps the events that it gets.</summary>
		private class PlugInPage : UserControl, Pelvira.DataServices.IMgdDialog
		{
			public readonly TabPage Tab = new TabPage("Plug-in");
			public readonly List<int> Events = new List<int>();
			public IntPtr GetHandle() { return Handle; }
			public bool OnEvent(int Event, object param1, object param2) { Events.Add(Event); return true; }
			public bool SetObjects(List<McObjectId> objects) { return true; }
			public bool SetParameter(string name, object val) { return true; }
			public object GetParameter(string name) { return name == "tab" ? Tab : null; }
		}

		/// <summary>
		/// The tab of a page that a plug-in adds to the room dialog, chosen in a language without
		/// the dialog's flooring tab, activates that page (event 4).
		/// </summary>
		[Fact]
		public void ThePageOfAPlugInIsActivatedWhenItsTabIsChosen()
		{
			McRoom room = Room("106", "Store");
			PlugInPage page = new PlugInPage();
			EventHandler<OnShowFormEventArgs> shown = (sender, e) =>
			{
				e.controlList.Add(page);
				((Form)sender).Shown += (form, args) =>
				{
					((TabControl)page.Tab.Parent).SelectedTab = page.Tab;
					((Form)form).Close();
				};
			};
			McRoom.OnShowForm += shown;
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
			System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;
			try
			{
				Host.Run("edit", Host.Handle(room.ID) + "\n");
			}
			finally
			{
				McRoom.OnShowForm -= shown;
				System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
			}
			Assert.Contains(4, page.Events);
		}

		[Fact]
		public void TableroomsWithNothingChosenOpensNoForm()
		{
			List<Form> opened = new List<Form>();
			Host.Run("tablerooms", "\n", opened.Add);
			Assert.Empty(opened);
		}

		[Fact]
		public void TwoDBreakOnALineOfTheDrawingIsRefusedAsNoView()
		{
			DbLine line = new LineSeg3d(Point3d.Origin, new Point3d(100, 0, 0));
			line.DbEntity.AddToCurrentDocument();
			string printed = Host.Run("2dbreak", Host.Handle(line.ID) + "\n");
			Assert.Contains("Select views", printed);
			Assert.DoesNotContain("Exception", printed);
			// the break that was put in to be placed is taken out again: the line alone is left
			Assert.Equal(new[] { line.ID.ToString() }, Database.Active.Objects.Where(o => !o.Erased).Select(o => new McObjectId(o.Id).ToString()).ToArray());
		}

		[Fact]
		public void EquipmentListFillsTheTemplateTableWithTheDrawingsPositionMarkers()
		{
			// the template of the list in the data service: a heading row and the "$row" row of 9 columns
			McTable template = new McTable();
			template.Columns.AddRange(0, 9);
			template.Rows.AddRange(0, 2);
			template[0, 0].Value = "Pos.";
			template[1, 0].Value = "$row";
			DataElement stored = DataService.CreateElement(DataService.Root, "Equipment", 0);
			stored.Id = 5524759105234443126L;
			stored.Object = template;
			Host.PositionMarker("1", "Pump", "2");
			Host.PositionMarker("2", "Tank", "1");
			Host.PositionMarker("1", "Pump", "3");

			string printed = Host.Run("EquipmentList", "0,0\n");

			Assert.True(printed.IndexOf("Exception", StringComparison.Ordinal) < 0, printed);
			McTable table = Database.Active.Objects.Select(o => o.Managed).OfType<McTable>().Single();
			// the template rows, the category's heading, then the two positions (the pumps summed)
			Assert.Equal(5, table.Rows.Count);
			Assert.Equal("%%uEquipment", table[2, 1].Value);
			Assert.Equal("1", table[3, 0].Value);
			Assert.Equal("5", table[3, 6].Value);
			Assert.Equal("2", table[4, 0].Value);
			Assert.StartsWith("Tank", table[4, 1].Value);
		}

		[Fact]
		public void MarkobMarksTheObjectsPickedInTheDrawingWithTheMarkerChosenAndTheHostGoesOn()
		{
			DbLine line = new LineSeg3d(Point3d.Origin, new Point3d(20, 0, 0)), other = new LineSeg3d(new Point3d(0, 50, 0), new Point3d(20, 50, 0));
			line.DbEntity.AddToCurrentDocument();
			other.DbEntity.AddToCurrentDocument();
			Host.MarkerTemplate("P7");

			// the dialog stays open after the command (it is modeless): it is driven as the user
			// would while the host waits for the next command, its selection reading the line before it
			Host.Run("markob", "");
			Form dialog = Application.OpenForms.OfType<McsObjectsMarking.McsMarkingDialog>().Single();
			try
			{
				AssertLaidOut(dialog);
				dialog.BeginInvoke(new Action(() =>
				{
					Host.Find<Button>(dialog, "buttonSelectFromDrawing").PerformClick();
					TreeView tree = Host.Find<TreeView>(dialog, "treeViewMarkingType");
					tree.SelectedNode = tree.Nodes[0].Nodes[0];
					Host.Find<RadioButton>(dialog, "radioButtonDefault").Checked = true;
					Host.Find<Button>(dialog, "buttonOk").PerformClick();
				}));
				CommandLineWindow.Open(new System.IO.StringReader(Host.Handle(line.ID) + "," + Host.Handle(other.ID) + "\nnext\n"), new System.IO.StringWriter());
				Assert.Equal("next", NativeHost.ReadInput("Command: "));
			}
			finally
			{
				CommandLineWindow.Close();
				dialog.Close();
			}

			// the lines and a marker by each, its leader starting on it: nothing else (the template's
			// copy that ObjectContainerManager.GetObject gives is in no drawing)
			Assert.Equal(4, Database.Active.Objects.Count());
			Pelvira.Symbols.McNotePosition[] markers = Database.Active.Objects.Select(o => o.Managed).OfType<Pelvira.Symbols.McNotePosition>()
				.OrderBy(m => m.Leader.Childs[0].Start.Y).ToArray();
			Assert.Equal(new[] { 0.0, 50.0 }, markers.Select(m => System.Math.Round(m.Leader.Childs[0].Start.Y, 6)));
			Assert.All(markers, m => Assert.InRange(m.Leader.Childs[0].Start.X, 0, 20));
			Assert.All(markers, m => Assert.Equal("P7", m.FirstLine));
		}

		[Fact]
		public void ShowtechFilterMakesTheCatalogueFilterControl()
		{
			string printed = Host.Run("showtechFilter", "");
			Assert.Equal(string.Empty, printed.Trim());
		}
	}
}
