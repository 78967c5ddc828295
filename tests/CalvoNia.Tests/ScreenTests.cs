/*
 * Tests the plugin's forms by running commands and driving their modal screens through the onShown
 * callback. The port table is the exception: it is still open when its command returns, so it is
 * taken from Application.OpenForms. Controls are found by their designer names. Protected Control
 * handlers such as OnMouseMove, OnDragOver, OnDragDrop and OnLeave are called through reflection
 * to raise mouse, drag and focus events without real input. The marker tests place a port with
 * every marker ticked, after a marker template is made.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Pelvira;
using Pelvira.Controls.McsPropertyGrid.Base;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Pelvira.Symbols;
using Xunit;

namespace CalvoNia.Tests
{
	/// <summary>The screens over the drawing's objects, and the markers that the object form gives.</summary>
	[Collection("host")]
	public class ScreenTests
	{
		public ScreenTests()
		{
			Host.Start();
		}

		[Fact]
		public void PortTableListsThePortsOfTheDrawingByTheirNumbersAndLinksAPortDroppedOnAnotherToTheNextOpening()
		{
			Host.Run("Port", "0,0\n\n");
			Host.Run("Port", "10,0\n\n");
			// The table opens twice. The first opening checks the list and makes the link, and the
			// second checks that the link was kept.
			for (int opening = 0; opening < 2; opening++)
			{
				Host.Run("PortTable", "");
				// Run has returned and the table is still open, so it is looked up among the open
				// forms.
				Form table = Application.OpenForms.OfType<ConnectorsTableForm>().Single();
				try
				{
					ListView ports = Renlelia.Tests.Host.Find<ListView>(table, "listView1");
					ListView targets = Renlelia.Tests.Host.Find<ListView>(table, "listView2");
					if (opening == 0)
					{
						// The ports are numbered in the order they were placed.
						Assert.Equal(new[] { "1", "2" }, ports.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray());
						// a drag from the targets' empty part toward the ports' list leaves the table open and usable
						Point toward = targets.PointToClient(ports.PointToScreen(new Point(10, ports.Height / 2)));
						// The point over the ports list is turned into the targets list's
						// coordinates and sent as a move with the left button held. This starts a
						// drag from the empty part of the targets list.
						typeof(Control).GetMethod("OnMouseMove", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(targets, new object[] { new MouseEventArgs(MouseButtons.Left, 0, toward.X, toward.Y, 0) });
						Assert.True(table.Visible);
						// Port 0 is dropped on the second target row, which links port 1 to port
						// 2.
						Drop(table, Host.Objects<McConnectorObj2>()[0], targets, targets.Items[1]);
					}
					// the connections column: port 1 linked to port 2 and back, kept on OK
					Assert.Equal(new[] { "2", "1" }, ports.Items.Cast<ListViewItem>().Select(item => item.SubItems[item.SubItems.Count - 1].Text).ToArray());
				}
				finally
				{
					// OK is clicked in finally, so the table closes even when an assertion fails.
					// The check after the loop relies on this.
					Renlelia.Tests.Host.Find<Button>(table, "buttonOk").PerformClick();
				}
			}
			// Both OK clicks closed the table, so none may remain.
			Assert.Empty(Application.OpenForms.OfType<ConnectorsTableForm>());
		}

		/// <summary>Drags an object over a row of a table and drops it there, with the payload that the table's own drag of it carries.</summary>
		private static void Drop(Form table, McDynPropObject2 dragged, ListView list, ListViewItem row)
		{
			// The second slot receives the out value. Invoke copies out arguments back into the
			// array, so payload[1] holds the drag text after the call.
			object[] payload = { new List<McDynPropObject2> { dragged }, null };
			typeof(ConnectorsTableForm).GetMethod("MakeDragTextFromObjects", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(table, payload);
			// The drop point is one pixel inside the row's top-left corner, so it hits that row.
			// It is in screen coordinates, as DragEventArgs expects.
			Point at = list.PointToScreen(new Point(row.Bounds.X + 1, row.Bounds.Y + 1));
			DragEventArgs drag = new DragEventArgs(new DataObject(payload[1]), 0, at.X, at.Y, DragDropEffects.Copy, DragDropEffects.None);
			// DragOver is raised before DragDrop, in the same order as a real drag.
			foreach (string raise in new[] { "OnDragOver", "OnDragDrop" })
				typeof(Control).GetMethod(raise, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { drag });
		}

		[Fact]
		public void ThePortScreensGridShowsTheNetworkPropertiesAndSetsTheConnectTypeOfThePlacedPort()
		{
			string[] categories = null, rows = null;
			// "Dialog" at the first prompt opens the object form. After OK, the point and the
			// empty line place the port.
			Host.Run("Port", "Dialog\n10,5\n\n", screen =>
			{
				McsPropertyGrid grid = Renlelia.Tests.Host.Find<McsPropertyGrid>(screen, "propertyGridConnector");
				categories = grid.GetCategoryIndexes().Select(c => c._categoryName).ToArray();
				// each row is a label and its editor at the same height, in the grid's drawing box
				Control box = Renlelia.Tests.Host.Find<PictureBox>(grid, "panelProp");
				rows = box.Controls.OfType<Label>().Select(l => l.Text).ToArray();
				Label connectType = box.Controls.OfType<Label>().Single(l => l.Text == "Connect type");
				// The editor is paired with the label by having the same Top, because each row
				// lays out its label and editor at one height.
				Control editor = box.Controls.Cast<Control>().Single(c => !(c is Label) && c.Top == connectType.Top);
				editor.Text = "Вентиляция";
				// OnLeave is raised on the editor after its text is set and before OK, to commit
				// the new value.
				typeof(Control).GetMethod("OnLeave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, new object[] { EventArgs.Empty });
				Renlelia.Tests.Host.Find<Button>(screen, "buttonOk").PerformClick();
			});
			Assert.Equal(new[] { "Object parameters" }, categories);
			// the network properties by their names, not the object's own members
			Assert.Contains("Trace template", rows);
			// Rows named after the object's own members, such as DbEntity, are not shown.
			Assert.DoesNotContain("DbEntity", rows);
			Assert.Equal("Вентиляция", Host.Objects<McConnectorObj2>().Single().GetProperty("ConnectType").GetValue());
		}

		[Fact]
		public void EscInCreatePortsScreenClosesItAsCancelAndTakesBackTheTemplate()
		{
			DialogResult result = DialogResult.None;
			Host.Run("CreatePort", "\nWater inlet\n", screen =>
			{
				Control focused = Renlelia.Tests.Host.Find<TreeView>(screen, "treeViewTemplate");
				// A message carrying Keys.Escape is built for the template tree and sent through
				// PreProcessMessage, the way a dialog's key handling sees a key first.
				Message escape = Message.Create(focused.Handle, 0x0100, (IntPtr)Keys.Escape, IntPtr.Zero);
				focused.PreProcessMessage(ref escape);
				result = screen.DialogResult;
			});
			Assert.Equal(DialogResult.Cancel, result);
			// The template made when the screen opened must be gone after the cancel.
			Assert.DoesNotContain(DataService.Elements(DataService.Root, true), e => e.Name == "Water inlet");
		}

		[Fact]
		public void TheLibraryButtonOfAScreenOpensTheAttributeLibraryEditorWithItsOkAndCancelLabelledApart()
		{
			bool opened = false;
			Host.Run("CreatePort", "\nWater inlet\n", screen =>
			{
				// The callback gets each modal screen in turn: first the CreatePort screen, then
				// the library editor that its button opens.
				if (screen is DynPropLibraryForm)
				{
					opened = true;
					Button ok = Renlelia.Tests.Host.Find<Button>(screen, "buttonOk"), cancel = Renlelia.Tests.Host.Find<Button>(screen, "buttonCancel");
					Assert.Equal(new[] { "OK", "Cancel" }, new[] { ok.Text, cancel.Text });
					// Bounds that do not overlap show the two buttons apart from each other.
					Assert.False(ok.Bounds.IntersectsWith(cancel.Bounds));
				}
				else
					Renlelia.Tests.Host.Find<ToolStrip>(screen, "toolStripFind").Items["toolStripButtonEditLibrary"].PerformClick();
			});
			Assert.True(opened);
		}

		[Fact]
		public void TheTemplatePaneOfTheScreenKeepsItsWidthToTheNextOpening()
		{
			int width = 0;
			for (int opening = 0; opening < 2; opening++)
			{
				Host.Run("EquipmentLibrary", "", screen =>
				{
					SplitContainer pane = Renlelia.Tests.Host.Find<SplitContainer>(screen, "splitContainerTemplate2Prop");
					// The splitter is set only on the first opening. The second opening only reads
					// it back.
					if (opening == 0)
						pane.SplitterDistance = 200;
					width = pane.SplitterDistance;
					Renlelia.Tests.Host.Find<Button>(screen, "buttonOk").PerformClick();
				});
			}
			Assert.Equal(200, width);
		}

		/// <summary>Places a port at 10,5, ticking every marker in the object form opened at its first prompt.</summary>
		private static McConnectorObj2 PortWithMarkers()
		{
			Host.Run("Port", "Dialog\n10,5\n\n", screen =>
			{
				// Only nodes with no child nodes are ticked.
				foreach (TreeNode node in Host.Nodes(Renlelia.Tests.Host.Find<TreeView>(screen, "treeViewMarker").Nodes).Where(n => n.Nodes.Count == 0))
					node.Checked = true;
				Renlelia.Tests.Host.Find<Button>(screen, "buttonOk").PerformClick();
			});
			return Host.Objects<McConnectorObj2>().Single();
		}

		[Fact]
		public void AMarkerTickedInTheObjectFormIsPlacedBesideThePortAtTheEndOfTheCommand()
		{
			// The marker template with the text P1 is made before the form opens, so the form can
			// offer it.
			Renlelia.Tests.Host.MarkerTemplate("P1");
			McConnectorObj2 port = PortWithMarkers();
			McNotePosition marker = port.Markers.Values.Single().GetObject() as McNotePosition;
			Assert.NotNull(marker);
			Assert.Equal("P1", marker.FirstLine);
			// The marker's leader is tied to the port through the companion of its first child.
			Assert.Equal(port.ID, marker.Leader.Childs[0].Companion.ID);
		}

		[Fact]
		public void TheMarkerOfAnErasedPortGoesAtTheEndOfTheNextCommand()
		{
			Renlelia.Tests.Host.MarkerTemplate("P1");
			McConnectorObj2 port = PortWithMarkers();
			McObjectId marker = port.Markers.Values.Single();
			McObjectManager.Erase(port.ID);
			// Erasing the port does not remove its marker right away.
			Assert.NotNull(marker.GetObject());
			// A Port command with no input runs and ends, and the marker is gone at its end.
			Host.Run("Port", "");
			Assert.Null(marker.GetObject());
		}
	}
}
