using System;
using System.Linq;
using System.Windows.Forms;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Architecture;
using Pelvira.Architecture.Commands;
using Pelvira.Architecture.Controls;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Engine;
using Pelvira.Geometry;
using Pelvira.Symbols.Tables;
using Xunit;

namespace Architecture.Tests
{
	/// <summary>The explications and schedules that the architecture makes as tables in the drawing, and their edit commands.</summary>
	[Collection("host")]
	public class ExplicationTests
	{
		public ExplicationTests()
		{
			Host.Start();
		}

		private static string Handle(McObjectId id)
		{
			return Renlelia.Tests.Host.Handle(id);
		}

		/// <summary>The tables of the drawing, by their ids.</summary>
		private static McObjectId[] Tables()
		{
			return Database.Active.Objects.Where(o => !o.Erased && o.Managed is McTable).Select(o => new McObjectId(o.Id)).ToArray();
		}

		/// <summary>A room of the drawing (a rectangle from the origin, made by convertToRooms) with its floor's layers.</summary>
		private static McRoom Room(string number, string name, string group, double width, double height, string flooring)
		{
			Polyline3d outline = new Polyline3d(new[] { Point3d.Origin, new Point3d(width, 0, 0), new Point3d(width, height, 0), new Point3d(0, height, 0) });
			outline.SetClosed(true);
			DbPolyline contour = outline;
			Assert.True(contour.DbEntity.AddToCurrentDocument());
			Host.Run("convertToRooms", Handle(contour.ID) + "\n");
			McRoom room = Database.Active.Objects.Where(o => !o.Erased).Select(o => o.Managed).OfType<McRoom>().Last();
			room.Number = number;
			room.Description = name;
			room.Group = group;
			room.DbEntity.ObjectProperties["label_flooring"] = flooring;
			room.DbEntity.ObjectProperties["mc_flooring"] = "<root><flooring><layer><prop name=\"cont\">" + flooring + "</prop><prop name=\"thick\">20</prop><prop name=\"unit\">mm</prop></layer></flooring></root>";
			return room;
		}

		/// <summary>The number, name and area of each room, as the drawing holds them.</summary>
		private static string[] Values(params McRoom[] rooms)
		{
			return rooms.Select(r => r.Number + "|" + r.Description + "|" + r.Area).ToArray();
		}

		/// <summary>
		/// explfloors writes a row per floor with the rooms that have it and their summed area; its
		/// table keeps the rooms, so editexplfloors rebuilds it in its place, here grouped by the
		/// rooms' type as the settings chosen in its dialog say.
		/// </summary>
		[Fact]
		public void ExplfloorsSumsTheRoomsOfEachFloorAndItsEditGroupsThemByType()
		{
			Renlelia.Tests.Host.TableTemplate(20674, 7001, new[] { "$HeaderNameOrNumber", "Floor", "Drawing", "Layers", "Thickness", "Units", "Area" },
				new[] { "", "$RowNameOrNumberType", "$RowDrawing", "$RowElementsFloor", "$RowThickness", "$RowUnits", "$RowSquare" });
			McRoom office = Room("101", "Office", "Offices", 4000, 2500, "Tile");
			McRoom hall = Room("102", "Hall", "Public", 2000, 1500, "Stone");
			McRoom store = Room("103", "Store", "Offices", 1000, 1000, "Tile");
			string typed = string.Join(" ", new[] { office, hall, store }.Select(r => Handle(r.ID))) + "\n5,5\n";
			string printed = Renlelia.Tests.Host.Run("explfloors", typed, form =>
			{
				((FloorsExplicationSettingsForm)form).ExplicationSettings.RoomIdentificationType = RoomIdentificationType.RoomNumber;
				((Button)form.AcceptButton).PerformClick();
			});
			Assert.DoesNotContain("Exception", printed);
			// the rooms that the command read (and disposed) keep their values
			Assert.Equal(new[] { "101|Office|10000000", "102|Hall|3000000", "103|Store|1000000" }, Values(office, hall, store));
			McObjectId tableId = Tables().Single();
			McTable table = tableId.GetObjectOfType<McTable>();
			Assert.Equal(3, table.Rows.Count);
			Assert.Equal("101, 103", table[1, 0].Value);
			Assert.Equal("Tile", table[1, 1].Value);
			Assert.Equal("11000000", table[1, 6].Value);
			Assert.Equal("102", table[2, 0].Value);
			Assert.Equal("3000000", table[2, 6].Value);

			printed = Renlelia.Tests.Host.Run("editexplfloors", Handle(tableId) + "\n", form =>
			{
				((FloorsExplicationSettingsForm)form).ExplicationSettings.RoomIdentificationType = RoomIdentificationType.RoomType;
				((Button)form.AcceptButton).PerformClick();
			});
			Assert.True(printed.IndexOf("Exception", StringComparison.Ordinal) < 0, printed);
			McObjectId rebuiltId = Tables().Single();
			Assert.NotEqual(tableId, rebuiltId);
			McTable rebuilt = rebuiltId.GetObjectOfType<McTable>();
			Assert.Equal("Offices", rebuilt[1, 0].Value);
			Assert.Equal("11000000", rebuilt[1, 6].Value);
			Assert.Equal("Public", rebuilt[2, 0].Value);
		}

		/// <summary>
		/// explfloors writes a room whose flooring the room dialog never filled (no flooring XML)
		/// on a row of its own, with no layers, beside the rooms that have one.
		/// </summary>
		[Fact]
		public void ExplfloorsWritesARoomWithNoFlooringOnARowOfItsOwn()
		{
			Renlelia.Tests.Host.TableTemplate(20674, 7001, new[] { "$HeaderNameOrNumber", "Floor", "Drawing", "Layers", "Thickness", "Units", "Area" },
				new[] { "", "$RowNameOrNumberType", "$RowDrawing", "$RowElementsFloor", "$RowThickness", "$RowUnits", "$RowSquare" });
			McRoom office = Room("101", "Office", "Offices", 4000, 2500, "Tile");
			McRoom hall = Room("102", "Hall", "Public", 2000, 1500, "Stone");
			hall.DbEntity.ObjectProperties["mc_flooring"] = "";
			string printed = Renlelia.Tests.Host.Run("explfloors", Handle(office.ID) + " " + Handle(hall.ID) + "\n5,5\n", form =>
			{
				((FloorsExplicationSettingsForm)form).ExplicationSettings.RoomIdentificationType = RoomIdentificationType.RoomNumber;
				((Button)form.AcceptButton).PerformClick();
			});
			Assert.True(printed.IndexOf("Exception", StringComparison.Ordinal) < 0, printed);
			Assert.EndsWith("\n101|Tile||Tile|20|mm|10000000\n102||||||3000000", Cells(Tables().Single()));
		}

		/// <summary>The cells of a table, a row a line, cells parted by "|".</summary>
		private static string Cells(McObjectId id)
		{
			McTable table = id.GetObjectOfType<McTable>();
			return string.Join("\n", Enumerable.Range(0, table.Rows.Count).Select(r => string.Join("|", Enumerable.Range(0, table.Columns.Count).Select(c => table[r, c].Value))));
		}

		/// <summary>
		/// explrooms lists the rooms under a heading for each apartment with the sum of its rooms'
		/// areas; editexplrooms rebuilds the table as one list in the rooms' order when the
		/// headings are turned off.
		/// </summary>
		[Fact]
		public void ExplroomsHeadsEachApartmentWithItsAreaAndItsEditListsTheRoomsInOrder()
		{
			Renlelia.Tests.Host.TableTemplate(20672, 7002, new[] { "Number", "Name", "Area", "Category" }, new[] { "$Section", "", "", "" },
				new[] { "$RowNumber", "$RowName", "$Square", "$RowCategory" });
			McRoom office = Room("101", "Office", "", 4000, 2500, "Tile");
			McRoom hall = Room("201", "Hall", "", 2000, 1500, "Stone");
			McRoom store = Room("102", "Store", "", 1000, 1000, "Tile");
			office.DbEntity.ObjectProperties["appartment_type"] = "A";
			hall.DbEntity.ObjectProperties["appartment_type"] = "B";
			store.DbEntity.ObjectProperties["appartment_type"] = "A";
			string typed = string.Join(" ", new[] { office, hall, store }.Select(r => Handle(r.ID))) + "\n5,5\n";
			string printed = Renlelia.Tests.Host.Run("explrooms", typed, form =>
			{
				var settings = ((RoomsExplicationSettingsForm)form).ExplicationSettings;
				settings.DisplayApartmentHeadings = true;
				settings.DisplayApartmentArea = true;
				settings.DisplayCategory = false;
				((Button)form.AcceptButton).PerformClick();
			});
			Assert.True(printed.IndexOf("Exception", StringComparison.Ordinal) < 0, printed);
			McObjectId tableId = Tables().Single();
			Assert.Equal("Number|Name|Area\nA||11000000.00\n101|Office|10000000\n102|Store|1000000\nB||3000000.00\n201|Hall|3000000", Cells(tableId));

			printed = Renlelia.Tests.Host.Run("editexplrooms", Handle(tableId) + "\n", form =>
			{
				((RoomsExplicationSettingsForm)form).ExplicationSettings.DisplayApartmentHeadings = false;
				((Button)form.AcceptButton).PerformClick();
			});
			Assert.True(printed.IndexOf("Exception", StringComparison.Ordinal) < 0, printed);
			Assert.Equal("Number|Name|Area\n101|Office|10000000\n102|Store|1000000\n201|Hall|3000000", Cells(Tables().Single()));
		}

		/// <summary>
		/// explrooms writes each room's number, name and category in the columns where the template
		/// names them, and a hidden category's column goes from a template that has it before the name.
		/// </summary>
		[Theory]
		[InlineData(true, "Number|Category|Name|Area\n101|Staff|Office|10000000")]
		[InlineData(false, "Number|Name|Area\n101|Office|10000000")]
		public void ExplroomsFillsTheColumnsThatTheTemplateNames(bool displayCategory, string cells)
		{
			Renlelia.Tests.Host.TableTemplate(20672, 7002, new[] { "Number", "Category", "Name", "Area" }, new[] { "$Section", "", "", "" },
				new[] { "$RowNumber", "$RowCategory", "$RowName", "$Square" });
			McRoom office = Room("101", "Office", "", 4000, 2500, "Tile");
			office.Category = "Staff";
			string printed = Renlelia.Tests.Host.Run("explrooms", Handle(office.ID) + "\n5,5\n", form =>
			{
				((RoomsExplicationSettingsForm)form).ExplicationSettings.DisplayCategory = displayCategory;
				((Button)form.AcceptButton).PerformClick();
			});
			Assert.True(printed.IndexOf("Exception", StringComparison.Ordinal) < 0, printed);
			Assert.Equal(cells, Cells(Tables().Single()));
		}

		/// <summary>
		/// explrooms with no template table in the catalogue ends as its code says, placing nothing,
		/// and the rooms that it read (and disposed) keep their numbers, names and areas.
		/// </summary>
		[Fact]
		public void ExplroomsWithNoTemplatePlacesNothingAndLeavesItsRoomsWhole()
		{
			McRoom office = Room("101", "Office", "", 4000, 2500, "Tile"), hall = Room("102", "Hall", "", 2000, 1500, "Stone");
			string printed = Renlelia.Tests.Host.Run("explrooms", Handle(office.ID) + " " + Handle(hall.ID) + "\n", form => ((Button)form.AcceptButton).PerformClick());
			Assert.True(printed.IndexOf("Exception", StringComparison.Ordinal) < 0, printed);
			Assert.Empty(Tables());
			Assert.Equal(new[] { "101|Office|10000000", "102|Hall|3000000" }, Values(office, hall));
		}

		/// <summary>A window of the given mark in a wall of the drawing, on a floor.</summary>
		private static McObjectId Window(string position, string mark, string floor)
		{
			McPTWall wall = new McPTWall();
			wall.StartPoint = Point3d.Origin;
			wall.EndPoint = new Point3d(5000, 0, 0);
			wall.Width = 200;
			Assert.True(wall.DbEntity.AddToCurrentDocument());
			McPTWindow window = new McPTWindow();
			window.WallID = wall.ID;
			Assert.True(window.DbEntity.AddToCurrentDocument());
			wall.SubObjects.Add(window.ID);
			var properties = window.DbEntity.ObjectProperties;
			properties["sPosition"] = position;
			properties["sStandart"] = mark;
			properties["sDesignation"] = "Window " + mark;
			properties["sFillType"] = "Windows";
			properties["Floor"] = floor;
			return window.ID;
		}

		/// <summary>
		/// The settings forms of explrooms, explfloors, tablerooms and listofopennings take their
		/// texts and layout from their resources: a title, the texts of their labels, boxes and
		/// buttons, OK within the form (no panel of it clips the button), and the focus going first
		/// to another control than Cancel.
		/// </summary>
		[Fact]
		public void TheSettingsFormsShowTheirTextsWithOkInTheFormAndTheFocusOffCancel()
		{
			string room = Handle(Room("101", "Office", "", 4000, 2500, "Tile").ID);
			var titles = new System.Collections.Generic.List<string>();
			Action<Form> check = form =>
			{
				titles.Add(form.Text);
				Func<Control, System.Collections.Generic.IEnumerable<Control>> all = null;
				all = parent => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(all(c)));
				Assert.All(all(form).Where(c => c is ButtonBase || c is Label || c is GroupBox), c => Assert.NotEmpty(c.Text));
				for (Control c = (Control)form.AcceptButton; c != form; c = c.Parent)
					Assert.True(c.Parent.ClientRectangle.Contains(c.Bounds), form.Text + ": " + c.Name + " " + c.Bounds + " outside " + c.Parent.Name);
				form.SelectNextControl(null, true, true, true, false);
				Assert.NotSame(form.CancelButton, form.ActiveControl);
			};
			foreach (string command in new[] { "explrooms", "explfloors", "tablerooms" })
				Renlelia.Tests.Host.Run(command, room + "\n", check);
			Renlelia.Tests.Host.Run("listofopennings", Handle(Window("1", "W1", "1")) + "\n", check);
			Assert.Equal(4, titles.Where(title => title.Length > 0).Distinct().Count());
		}

		/// <summary>
		/// listofopennings counts the windows of each position by floor (a floor range "2-3"
		/// counts its windows on each of its floors) with their total; editlistofopennings
		/// rebuilds the list from the windows that its table keeps.
		/// </summary>
		[Fact]
		public void ListofopenningsCountsTheWindowsOfEachPositionByFloorAndItsEditRebuildsIt()
		{
			Renlelia.Tests.Host.TableTemplate(0, 5824333821000942488L, new[] { "$NameSpecification", "", "", "", "", "" },
				new[] { "Pos", "Mark", "Name", "$RowGroup", "Total", "Note" },
				new[] { "", "", "", "$NameGroup", "", "" },
				new[] { "$Section", "", "", "", "", "" },
				new[] { "$Mark", "$StandartWindowOrDoor", "$NameWindowOrDoor", "", "$RowAll", "$Note" });
			McObjectId[] windows = { Window("1", "OK-1", "1"), Window("1", "OK-1", "2-3"), Window("2", "OK-2", "1") };
			string printed = Renlelia.Tests.Host.Run("listofopennings", string.Join(" ", windows.Select(Handle)) + "\n5,5\n", form => ((Button)form.AcceptButton).PerformClick());
			Assert.True(printed.IndexOf("Exception", StringComparison.Ordinal) < 0, printed);
			McObjectId tableId = Tables().Single();
			string cells = Cells(tableId);
			Assert.EndsWith("|||1|2-3||\nWindows||||||\n1|OK-1|Window OK-1|1|2|3|\n2|OK-2|Window OK-2|1|-|1|", cells);

			printed = Renlelia.Tests.Host.Run("editlistofopennings", Handle(tableId) + "\n", form => ((Button)form.AcceptButton).PerformClick());
			Assert.True(printed.IndexOf("Exception", StringComparison.Ordinal) < 0, printed);
			McObjectId rebuilt = Tables().Single();
			Assert.NotEqual(tableId, rebuilt);
			Assert.Equal(cells, Cells(rebuilt));
		}

		/// <summary>
		/// The template of tablerooms (a floor, number and name column, a finish and area column
		/// pair for each element, a note) and two rooms for it, 101 Office and 102 Hall.
		/// </summary>
		private static void TwoRoomsAndTheirTableTemplate(out McRoom office, out McRoom hall)
		{
			Renlelia.Tests.Host.TableTemplate(20670, 7003, new[] { "$HeaderFloor", "$HeaderNumber", "$HeaderName", "Finishing", "", "Note" },
				new[] { "", "", "", "$HeaderElementName", "$HeaderPerimeterOrSquare", "" },
				new[] { "", "$Section", "", "", "", "" },
				new[] { "", "$RowNumber", "$RowName", "", "", "$RowNote" });
			office = Room("101", "Office", "", 4000, 2500, "Tile");
			hall = Room("102", "Hall", "", 2000, 1500, "Stone");
		}

		/// <summary>A finishing of a room: its element, its finish and the area it covers.</summary>
		private static string Finishing(string element, string finish, double value)
		{
			return "<element><prop name=\"element_type\">" + element + "</prop><prop name=\"garniture\">" + finish + "</prop><prop name=\"calculate_by\">modificator</prop><prop name=\"value\">" + value + "</prop></element>";
		}

		/// <summary>
		/// tablerooms (the architecture's, which replaces renlelia's) writes a row for each room
		/// chosen, by its name, with its finish and area for each kind of element (a column pair
		/// each); editconfigtable rebuilds it with the rooms' numbers chosen in its form.
		/// </summary>
		[Fact]
		public void TableroomsWritesTheFinishesOfEachRoomAndItsEditRebuildsIt()
		{
			McRoom office, hall;
			TwoRoomsAndTheirTableTemplate(out office, out hall);
			office.DbEntity.ObjectProperties["mc_garniture"] = "<root><garniture>" + Finishing("Walls", "Paint", 30) + Finishing("Ceiling", "Plaster", 10) + "</garniture></root>";
			hall.DbEntity.ObjectProperties["mc_garniture"] = "<root><garniture>" + Finishing("Walls", "Tiles", 20) + "</garniture></root>";
			string printed = Renlelia.Tests.Host.Run("tablerooms", Handle(office.ID) + " " + Handle(hall.ID) + "\n5,5\n", form => ((Button)form.AcceptButton).PerformClick());
			Assert.True(printed.IndexOf("Exception", StringComparison.Ordinal) < 0, printed);
			McObjectId tableId = Tables().Single();
			string[] rows = Cells(tableId).Split('\n');
			Assert.StartsWith("|Ceiling|", rows[1]);
			Assert.Equal(new[] { "Hall||-|Tiles|20|", "Office|Plaster|10|Paint|30|" }, rows.Skip(2).ToArray());

			printed = Renlelia.Tests.Host.Run("editconfigtable", Handle(tableId) + "\n", form =>
			{
				Renlelia.Tests.Host.Find<ComboBox>(form, "_nameColumnContentComboBox").SelectedIndex = 2;
				((Button)form.AcceptButton).PerformClick();
			});
			Assert.True(printed.IndexOf("Exception", StringComparison.Ordinal) < 0, printed);
			McObjectId rebuilt = Tables().Single();
			Assert.NotEqual(tableId, rebuilt);
			Assert.Equal(new[] { "101|Plaster|10|Paint|30|", "102||-|Tiles|20|" }, Cells(rebuilt).Split('\n').Skip(2).ToArray());
		}

		/// <summary>
		/// tablerooms with summing on writes rooms of the same finishes on one row, each finish
		/// with its own areas summed, whatever order each room lists them in.
		/// </summary>
		[Fact]
		public void TableroomsSumsEachFinishOfRoomsThatListThemInAnotherOrder()
		{
			McRoom office, hall;
			TwoRoomsAndTheirTableTemplate(out office, out hall);
			office.DbEntity.ObjectProperties["mc_garniture"] = "<root><garniture>" + Finishing("Walls", "Paint", 30) + Finishing("Walls", "Tiles", 20) + "</garniture></root>";
			hall.DbEntity.ObjectProperties["mc_garniture"] = "<root><garniture>" + Finishing("Walls", "Tiles", 5) + Finishing("Walls", "Paint", 7) + "</garniture></root>";
			string printed = Renlelia.Tests.Host.Run("tablerooms", Handle(office.ID) + " " + Handle(hall.ID) + "\n5,5\n", form =>
			{
				Renlelia.Tests.Host.Find<CheckBox>(form, "_summarizeCheckBox").Checked = true;
				((Button)form.AcceptButton).PerformClick();
			});
			Assert.True(printed.IndexOf("Exception", StringComparison.Ordinal) < 0, printed);
			string row = Cells(Tables().Single()).Split('\n').Last();
			Assert.Contains("|Paint|37|", row);
			Assert.Contains("|Tiles|25|", row);
		}
	}
}
