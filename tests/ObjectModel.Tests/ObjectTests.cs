/*
 * Defines a custom box entity that saves its fields and a testbox command that places it. The
 * tests then drive both through the native host to check IDs, handles, selection, groups, reactors
 * and the byte round trip. The constructor starts the host and loads this assembly as a plug-in,
 * so the entity type and the command are registered. It then resets the database and opens a new
 * drawing, so each test begins with an empty document. Run feeds typed text to the host's input,
 * which is how commands get their answers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Pelvira.Runtime;
using Pelvira.Symbols;
using Xunit;

namespace ObjectModel.Tests
{
	/// <summary>A custom object of this plug-in: a box of a width, saved through McSerializationInfo.</summary>
	[CustomEntity("1C6B3E52-7F3A-4C0B-9E51-2D8A4F6C9B10", "TestBox", "Test box")]
	public class TestBox : McCustomBase
	{
		public double Width;
		public string Label;

		/// <summary>
		/// The keys written here must match the keys read in OnMcDeserialization. The round-trip
		/// test compares Width and Label after serializing to bytes.
		/// </summary>
		public override hresult OnMcSerialization(McSerializationInfo info)
		{
			info.Add("Width", Width);
			info.Add("Label", Label);
			return hresult.s_Ok;
		}

		public override hresult OnMcDeserialization(McSerializationInfo info)
		{
			info.GetValue("Width", out Width);
			info.GetValue("Label", out Label);
			return hresult.s_Ok;
		}

		/// <summary>What this box heard of the objects it reacts to: "changed" or "erased".</summary>
		public readonly List<string> Heard = new List<string>();

		/// <summary>
		/// Called for objects this box was registered to react to through AddReactor. It records
		/// each call in order, so a change followed by an erasure gives changed, then erased.
		/// </summary>
		public override void OnPersistentReactor(McDbObject ent, bool Erased)
		{
			Heard.Add(Erased ? "erased" : "changed");
		}

		/// <summary>Asks for the width and adds the box to the drawing.</summary>
		public override hresult PlaceObject(PlaceFlags lInsertType)
		{
			InputJig jig = new InputJig();
			InputResult width = jig.GetDistance("Width");
			// When the width prompt is not answered normally, AddToCurrentDocument is never
			// reached. So a cancelled placement adds nothing and PlaceBox prints nothing.
			if (width.Result != InputResult.ResultCode.Normal)
				return hresult.e_Abort;
			Width = width.Value;
			return DbEntity.AddToCurrentDocument() ? hresult.s_Ok : hresult.e_Fail;
		}
	}

	[ContainsCommands]
	public static class BoxCommands
	{
		[CommandMethod("testbox")]
		public static void PlaceBox()
		{
			TestBox box = new TestBox();
			// The text "box " followed by the ID is parsed back by
			// PlacedObjectGetsAnIdThatFindsItUntilErased, so its format must stay the same.
			if (box.PlaceObject() == hresult.s_Ok)
				McContext.ShowNotification("box " + box.ID);
		}
	}

	[Collection("host")]
	public class ObjectTests
	{
		public ObjectTests()
		{
			NativeHost.Start();
			// A return of 0 is taken as a successful load.
			Assert.Equal(0, NativeHost.LoadPlugin(typeof(ObjectTests).Assembly.Location));
			Database.Reset();
			Database.NewDocument("Drawing1.dwg");
		}

		/// <summary>
		/// Both host streams are replaced before the command runs, so every prompt reads from the
		/// typed text. Everything printed is returned.
		/// </summary>
		private static string Run(string typed, string command)
		{
			StringWriter output = new StringWriter();
			NativeHost.Output = output;
			NativeHost.Input = new StringReader(typed);
			NativeHost.RunCommand(command);
			return output.ToString();
		}

		private static long HandleOf(McObjectId id)
		{
			// ToHandle fills both references; only the handle is kept.
			long handle = 0;
			McObjectId document = McObjectId.Null;
			id.ToHandle(ref handle, ref document);
			return handle;
		}

		[Fact]
		public void PlacedObjectGetsAnIdThatFindsItUntilErased()
		{
			string printed = Run("2.5\n", "testbox");
			// The ID is read as the 36 characters that follow "box " in the printed text.
			McObjectId id = McObjectId.Parse(printed.Substring(printed.IndexOf("box ") + 4, 36));
			TestBox box = id.GetObjectOfType<TestBox>();
			Assert.Equal(2.5, box.Width);
			Assert.Same(box, McObjectManager.GetObject(id));
			Assert.Equal(id, box.DbEntity.ID);
			Assert.Equal(id, McObjectId.FromHandle(HandleOf(id)));
			Assert.Equal(McCustomBase.GetTypeID(typeof(TestBox)), McObjectManager.QueryObjectTypeID(id));

			// Once the box is erased, lookup by ID gives null, the entity's ID becomes null and
			// TryModify fails.
			Assert.True(box.DbEntity.Erase());
			Assert.Null(McObjectManager.GetObject(id));
			Assert.True(box.DbEntity.ID.IsNull);
			Assert.False(box.TryModify());
		}

		[Fact]
		public void CancelledPlacementAddsNothing()
		{
			Run("", "testbox");
			Assert.Empty(Database.Active.Objects);
		}

		private static McObjectId AddBox(double width)
		{
			TestBox box = new TestBox { Width = width };
			Assert.True(box.DbEntity.AddToCurrentDocument());
			// added again, it stays in the document as it is (the plug-ins add their new objects once more)
			long handle = box.ID.Handle;
			Assert.True(box.DbEntity.AddToCurrentDocument());
			Assert.Equal(handle, box.ID.Handle);
			return box.ID;
		}

		[Fact]
		public void SelectionFollowsSetAddEraseAndTypedHandles()
		{
			// AddBox also checks that adding an entity a second time keeps its handle.
			McObjectId a = AddBox(1), b = AddBox(2), c = AddBox(3);
			McObjectManager.SelectionSet.SetSelection(new[] { a, b });
			McObjectManager.SelectionSet.AddToSelection(c);
			McObjectManager.SelectionSet.SetSelection(b);
			McObjectManager.SelectionSet.AddToSelection(new[] { c, McObjectId.NewID() });
			// Traced: a and b are set, and adding c gives a, b, c. Setting b replaces all of them
			// with b. Adding c and a new ID that names no object gives b, c.
			Assert.Equal(new List<McObjectId> { b, c }, McObjectManager.SelectionSet.CurrentSelection);
			// Erasing an object also removes it from the current selection.
			McObjectManager.Erase(b);
			Assert.Equal(new List<McObjectId> { c }, McObjectManager.SelectionSet.CurrentSelection);

			NativeHost.Output = new StringWriter();
			// Handles are typed in hex, with or without 0x, separated by a comma or a space. The
			// third handle adds nothing, so only a and c come back.
			NativeHost.Input = new StringReader(string.Format("0x{0:x},{1:x} 0xffff\n", HandleOf(a), HandleOf(c)));
			Assert.Equal(new[] { a, c }, McObjectManager.SelectObjects("Select"));
		}

		[Fact]
		public void JigSelectionTakesTheObjectsItsFilterLetsThroughOrAKeyword()
		{
			McObjectId a = AddBox(1), b = AddBox(2);
			InputJig jig = new InputJig();
			jig.SetCommands("2;-1;-1;7/undo/Undo");
			// The filter lets through every object except b, so only a is kept from the typed
			// pair.
			jig.SelectionAddFilter = (sender, e) => e.Result = e.ObjectId != b;
			NativeHost.Output = new StringWriter();
			NativeHost.Input = new StringReader(string.Format("0x{0:x},0x{1:x}\nundo\n", HandleOf(a), HandleOf(b)));

			List<McObjectId> ids = null;
			// The input is consumed in turn. The first line of handles gives Normal, the keyword
			// line gives Command, and the end of input gives Cancel.
			Assert.Equal(InputResult.ResultCode.Normal, jig.SelectObjects("Select", ref ids));
			Assert.Equal(new List<McObjectId> { a }, ids);
			Assert.Equal(InputResult.ResultCode.Command, jig.SelectObjects("Select", ref ids));
			Assert.Equal(7, jig.GetCommand().CommandID);
			Assert.Equal(InputResult.ResultCode.Cancel, jig.SelectObjects("Select", ref ids));
		}

		[Fact]
		public void GroupInDrawingGivesItsObjectsStillThere()
		{
			McObjectId a = AddBox(1), b = AddBox(2);
			McGroup group = new McGroup(new[] { a, b });
			List<McObjectId> objects;
			// A group that is not yet in the drawing reports failure from GetObjects.
			Assert.False(group.GetObjects(out objects));
			Assert.True(group.DbEntity.AddToCurrentDocument());
			Assert.True(group.ID.IdentifiesObjectOfType<McGroup>());
			Assert.False(a.IdentifiesObjectOfType<McGroup>());

			McObjectManager.Erase(b);
			// The group drops the erased b and reports only the objects still in the drawing.
			Assert.True(group.ID.GetObjectOfType<McGroup>().GetObjects(out objects));
			Assert.Equal(new[] { a }, objects);
		}

		[Fact]
		public void ReactorsAndEventsHearOfChangesAndErasure()
		{
			McObjectId a = AddBox(1), b = AddBox(2);
			List<McObjectId> erased = new List<McObjectId>();
			EventHandler<ObjectEventArgs> onErased = (sender, e) => erased.Add(e.ObjectId);
			GlobalEvents.ObjectErased += onErased;
			try
			{
				McDbEntity entity = a.GetObjectOfType<McDbEntity>();
				// Registers b as a reactor of a. Update then reaches b as a change, and the
				// erasure reaches b as an erasure.
				Assert.True(entity.AddReactor(b, true));
				Assert.True(entity.Update());
				McObjectManager.Erase(a);
			}
			finally
			{
				GlobalEvents.ObjectErased -= onErased;
			}
			Assert.Equal(new[] { "changed", "erased" }, b.GetObjectOfType<TestBox>().Heard);
			Assert.Equal(new[] { a }, erased);
		}

		[Fact]
		public void CustomObjectIsWrittenAndReadBackEqual()
		{
			TestBox box = new TestBox { Width = 4.25, Label = "north wall" };
			byte[] data = box.SerializeToBytes();
			// The copy is a new instance and has a null ID, because it was never added to a
			// document.
			TestBox copy = (TestBox)McEntity.DeserializeNewFromBytes(data);
			Assert.NotSame(box, copy);
			Assert.Equal(4.25, copy.Width);
			Assert.Equal("north wall", copy.Label);
			Assert.True(copy.ID.IsNull);
		}
	}
}
