/*
 * Builds a BCF 2.1 archive by hand in a temporary folder, opens it with XbimBcfAdapter, and checks
 * the topics, comments, viewpoints and snapshots it yields. The tests then write those topics back
 * (after edits, with an added viewpoint, as each BCF version, or through JSON) or create a new
 * file for model names, and read the result again. The constructor loads the allowed topic values
 * before any test runs, because the edits and the new topic draw on XsdConverter's lists. Describe
 * flattens every compared field into text, so one string equality checks a whole round trip. xUnit
 * makes a new instance for each test, so each test gets its own folder, and Dispose removes it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Resources;
using System.Text;
using BcfAdapter;
using BcfElementClasses;
using BcfWpf;
using Xunit;

namespace Bcf.Tests
{
	/// <summary>
	/// The BCF core as the panel drives it: a file is read by an adapter, its topics are edited and
	/// written back (save, export), new files are made for imported models.
	/// </summary>
	public class AdapterTests : IDisposable
	{
		/// <summary>
		/// Used both as the topic's Guid attribute and as the folder prefix of that topic's entries
		/// in the archive.
		/// </summary>
		private const string TopicGuid = "6a1c6e62-1a2b-4c55-9a3e-0c1d2e3f4a5b";
		/// <summary>
		/// The first comment's Viewpoint element and the Viewpoints element carry this same guid.
		/// That link lets the read topic hand the comment the very viewpoint object it lists.
		/// </summary>
		private const string ViewpointGuid = "0f1e2d3c-4b5a-6978-8796-a5b4c3d2e1f0";
		/// <summary>
		/// Written raw as the snapshot entry and compared byte for byte after every read.
		/// </summary>
		private static readonly byte[] Snapshot = { 137, 80, 78, 71, 1, 2, 3 };
		/// <summary>
		/// The guid in the name keeps the folders of different test instances apart.
		/// </summary>
		private readonly string m_folder = Path.Combine(Path.GetTempPath(), "bcf-tests-" + Guid.NewGuid());

		public AdapterTests()
		{
			Directory.CreateDirectory(m_folder);
			// The panel loads the allowed topic values from its XSD resource when it is made.
			var resources = new ResourceManager("LorraLix.Properties.Resources", typeof(XbimBcfAdapter).Assembly);
			// This must come before any edit or empty file. TopicStatusValues, PriorityValues and
			// the values a new topic takes are filled from this resource.
			XsdConverter.LoadValuesFromXsdToCollections(resources.GetString("extension"));
		}

		public void Dispose()
		{
			// The recursive flag also removes every archive and JSON file the test wrote.
			Directory.Delete(m_folder, true);
		}

		private string PathOf(string name)
		{
			return Path.Combine(m_folder, name);
		}

		/// <summary>A BCF 2.1 file: one topic, two comments, one viewpoint with its snapshot.</summary>
		private string MakeBcf()
		{
			var path = PathOf("made.bcf");
			using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
			{
				// GetVersion reports the VersionId written here, so "2.1" is expected after
				// reading.
				Add(zip, "bcf.version", "<Version VersionId=\"2.1\"><DetailedVersion>2.1</DetailedVersion></Version>");
				// The topic has two Labels elements, which read back as the single string "walls,
				// level 1". The two comments are in order, and only the first points at the
				// viewpoint.
				Add(zip, TopicGuid + "/markup.bcf",
					"<Markup><Header><File isExternal=\"true\"><Filename>house.ifc</Filename></File></Header>" +
					"<Topic Guid=\"" + TopicGuid + "\" TopicType=\"Issue\" TopicStatus=\"Open\"><Title>Wall</Title>" +
					"<Priority>Major</Priority><Index>0</Index><Labels>walls</Labels><Labels>level 1</Labels>" +
					"<CreationDate>2026-01-02T03:04:05Z</CreationDate><CreationAuthor>alice</CreationAuthor>" +
					"<DueDate>2026-02-01T00:00:00Z</DueDate><AssignedTo>bob</AssignedTo><Stage>design</Stage><Description>Too thin</Description></Topic>" +
					"<Comment Guid=\"11111111-1111-1111-1111-111111111111\"><Date>2026-01-02T04:00:00Z</Date><Author>alice</Author>" +
					"<Comment>See the view</Comment><Viewpoint Guid=\"" + ViewpointGuid + "\"/></Comment>" +
					"<Comment Guid=\"22222222-2222-2222-2222-222222222222\"><Date>2026-01-03T04:00:00Z</Date><Author>bob</Author><Comment>Agreed</Comment></Comment>" +
					"<Viewpoints Guid=\"" + ViewpointGuid + "\"><Viewpoint>viewpoint.bcfv</Viewpoint><Snapshot>snapshot.png</Snapshot><Index>0</Index></Viewpoints></Markup>");
				// The camera sits at (1,2,3) and looks along (0,0,-2). The tests expect the target
				// (1,2,2), one unit from the camera, so the direction's length of 2 is not kept. A
				// is selected and coloured. B is an exception to the default visibility of true,
				// so B reads back as not visible.
				Add(zip, TopicGuid + "/viewpoint.bcfv",
					"<VisualizationInfo><Components><Selection><Component IfcGuid=\"A\"/></Selection>" +
					"<Visibility DefaultVisibility=\"true\"><Exceptions><Component IfcGuid=\"B\"/></Exceptions></Visibility>" +
					"<Coloring><Color Color=\"FF0000\"><Component IfcGuid=\"A\"/></Color></Coloring></Components>" +
					"<OrthogonalCamera><CameraViewPoint><X>1</X><Y>2</Y><Z>3</Z></CameraViewPoint><CameraDirection><X>0</X><Y>0</Y><Z>-2</Z></CameraDirection>" +
					"<CameraUpVector><X>0</X><Y>1</Y><Z>0</Z></CameraUpVector><ViewToWorldScale>10</ViewToWorldScale></OrthogonalCamera></VisualizationInfo>");
				// The snapshot goes in as bytes rather than through Add, which would write it as
				// UTF-8 text.
				using (var stream = zip.CreateEntry(TopicGuid + "/snapshot.png").Open())
					stream.Write(Snapshot, 0, Snapshot.Length);
			}
			return path;
		}

		private static void Add(ZipArchive zip, string name, string xml)
		{
			// Disposing the writer closes the entry before the next one is created. In Create
			// mode, a ZipArchive lets only one entry be open for writing at a time.
			using (var writer = new StreamWriter(zip.CreateEntry(name).Open(), Encoding.UTF8))
				writer.Write(xml);
		}

		private static XbimBcfAdapter Open(string path)
		{
			var adapter = new XbimBcfAdapter(1.0);
			// Read reports failure as false, so a file the adapter cannot read stops the test
			// here.
			Assert.True(adapter.Read(path));
			return adapter;
		}

		/// <summary>What the panel shows of a topic, in one line per node.</summary>
		private static string Describe(IEnumerable<CustomTopic> topics)
		{
			var text = new StringBuilder();
			foreach (var t in topics)
			{
				// Dates use the round-trip "o" format, so a change of kind or of ticks shows as a
				// difference. A missing date becomes an empty field.
				text.AppendLine(string.Join("|", t.Guid, t.Title, t.TopicType, t.TopicStatus, t.Priority, t.Labels, t.AssignedTo,
					t.Description, t.Stage, t.Index, t.CreationAuthor, t.CreationDate?.ToString("o"), t.DueDate?.ToString("o")));
				foreach (var c in t.Comments)
					text.AppendLine(" comment " + string.Join("|", c.Guid, c.Author, c.Comment, c.Date.ToString("o"), string.Join(",", c.Viewpoints.Select(v => v.ID))));
				foreach (var v in t.Viewpoints)
				{
					var camera = v.OrthogonalCamera;
					// A viewpoint without an image shows as an empty Base64 field, and one without
					// an orthogonal camera shows as an empty camera field. Components and
					// SelectedComponents are listed separately, because the reader puts B and A in
					// different lists.
					text.AppendLine(" viewpoint " + string.Join("|", v.ID, v.ViewpointName, v.SnapshotName, Convert.ToBase64String(v.GetImageByteArray() ?? new byte[0]),
						v.DefaultVisibility, camera == null ? "" : string.Join(",", camera.CameraViewPoint, camera.CameraTarget, camera.CameraUpVector, camera.ViewToWorldScale),
						string.Join(",", v.Components.Select(x => x.IfcGuid + ":" + x.Selected + ":" + x.Visible + ":" + x.Color)),
						string.Join(",", v.SelectedComponents.Select(x => x.IfcGuid + ":" + x.Selected + ":" + x.Visible + ":" + x.Color))));
				}
			}
			return text.ToString();
		}

		[Fact]
		public void OpenEditWriteAndReadBack()
		{
			var adapter = Open(MakeBcf());
			Assert.Equal("2.1", adapter.GetVersion());
			var topics = adapter.GetTopics();

			var topic = Assert.Single(topics);
			Assert.Equal("Wall|Issue|Open|walls, level 1", string.Join("|", topic.Title, topic.TopicType, topic.TopicStatus, topic.Labels));
			Assert.Equal(new[] { "See the view", "Agreed" }, topic.Comments.Select(c => c.Comment));
			var viewpoint = Assert.Single(topic.Viewpoints);
			// Assert.Same checks that the comment refers to the same object as the topic's
			// viewpoint, not to an equal copy.
			Assert.Same(viewpoint, Assert.Single(topic.Comments[0].Viewpoints));
			Assert.Equal(Snapshot, viewpoint.GetImageByteArray());
			// The target is one unit along the camera direction.
			Assert.Equal(new Vector3D(1, 2, 2), viewpoint.OrthogonalCamera.CameraTarget);
			// B has empty Selected and Color fields and Visible "False", because it comes only
			// from the visibility exceptions.
			Assert.Equal("B::False:", string.Join(",", viewpoint.Components.Select(x => x.IfcGuid + ":" + x.Selected + ":" + x.Visible + ":" + x.Color)));
			Assert.Equal("A:True:True:FF0000", string.Join(",", viewpoint.SelectedComponents.Select(x => x.IfcGuid + ":" + x.Selected + ":" + x.Visible + ":" + x.Color)));

			// Edit the topic within the allowed values, edit one comment, delete the other, add one.
			topic.Title = "Wall moved";
			// The assertion after the read expects ReOpened and Critical, so this test depends on
			// the order of the resource's lists.
			topic.TopicStatus = XsdConverter.TopicStatusValues.Last();
			topic.Priority = XsdConverter.PriorityValues.First();
			topic.Labels = "walls, level 2";
			topic.Comments[0].Comment = "See the new view";
			// Removing the second comment and adding a new one checks that deletions and additions
			// both reach the written file.
			topic.Comments.RemoveAt(1);
			topic.Comments.Add(new CustomComment(topic.Guid) { Comment = "Moved", Date = new DateTime(2026, 1, 4, 0, 0, 0, DateTimeKind.Utc) });

			var written = PathOf("written.bcf");
			// The list that was edited in place is the one written, so Describe(topics) below
			// describes the edited state.
			Assert.True(adapter.Write(topics, written, "2.1"));
			var readBack = Open(written).GetTopics();

			Assert.Equal(Describe(topics), Describe(readBack));
			Assert.Equal("Wall moved|ReOpened|Critical|walls, level 2", string.Join("|", readBack[0].Title, readBack[0].TopicStatus, readBack[0].Priority, readBack[0].Labels));
			Assert.Equal(new[] { "See the new view", "Moved" }, readBack[0].Comments.Select(c => c.Comment));
		}

		/// <summary>
		/// A viewpoint made from the host camera as the panel makes it (camera, snapshot, no
		/// version of its own) is written with all components visible and read back.
		/// </summary>
		[Fact]
		public void CreatedViewpointIsWrittenAndReadBack()
		{
			var adapter = Open(MakeBcf());
			var topics = adapter.GetTopics();
			var id = Guid.NewGuid();
			// The ID, the snapshot name and the viewpoint name all come from one guid; the file
			// sets no version of its own.
			var created = new CustomViewpoint { ID = id, SnapshotName = id.ToString(), ViewpointName = id.ToString(), Index = 1 };
			created.PerspectiveCamera = new CustomPerspectiveCamera(new Vector3D(5, 0, 2), new Vector3D(5, 1, 2), new Vector3D(0, 0, 1), 60);
			created.SetImageFromByteArray(new byte[] { 9, 8, 7 });
			created.Components.Add(new CustomComponent { IfcGuid = "C", Visible = "True" });
			topics[0].Viewpoints.Add(created);

			var written = PathOf("created.bcf");
			Assert.True(adapter.Write(topics, written, "2.1"));
			var readBack = Open(written).GetTopics()[0].Viewpoints;

			// The read-back list holds the original viewpoint first and the created one second.
			Assert.Equal(2, readBack.Count);
			var viewpoint = readBack[1];
			Assert.Equal(id, viewpoint.ID);
			Assert.Equal(new byte[] { 9, 8, 7 }, viewpoint.GetImageByteArray());
			// No default visibility was set on the created viewpoint, yet it reads back as true.
			Assert.Equal(true, viewpoint.DefaultVisibility);
			var camera = viewpoint.PerspectiveCamera;
			Assert.Equal(string.Join(",", new Vector3D(5, 0, 2), new Vector3D(5, 1, 2), new Vector3D(0, 0, 1), 60.0),
				string.Join(",", camera.CameraViewPoint, camera.CameraTarget, camera.CameraUpVector, camera.FieldOfView));
		}

		[Theory]
		[InlineData("1.0")]
		[InlineData("2.0")]
		[InlineData("2.1")]
		public void ExportsEachVersion(string version)
		{
			var adapter = Open(MakeBcf());
			var exported = PathOf("exported.bcf");
			Assert.True(adapter.Write(adapter.GetTopics(), exported, version));

			var readBack = Open(exported);
			Assert.Equal(version, readBack.GetVersion());
			var topic = Assert.Single(readBack.GetTopics());
			Assert.Equal("Wall", topic.Title);
			Assert.Equal(new[] { "See the view", "Agreed" }, topic.Comments.Select(c => c.Comment));
			var viewpoint = Assert.Single(topic.Viewpoints);
			Assert.Equal(Snapshot, viewpoint.GetImageByteArray());
			Assert.Equal(new Vector3D(1, 2, 2), viewpoint.OrthogonalCamera.CameraTarget);
			Assert.Equal(10.0, viewpoint.OrthogonalCamera.ViewToWorldScale);
			// Due date and stage exist only from 2.1; 1.0 takes type and status from the last comment.
			Assert.Equal(version == "2.1" ? "design" : null, topic.Stage);
			// Type and status are not compared for 1.0, because that version takes them from the
			// last comment.
			if (version != "1.0")
				Assert.Equal("Issue|Open", topic.TopicType + "|" + topic.TopicStatus);
		}

		[Fact]
		public void JsonRoundTrip()
		{
			var bcf = MakeBcf();
			var adapter = new XbimBcfAdapter(1.0);
			var json = PathOf("made.json");
			var back = PathOf("back.bcf");

			// The JSON file is an intermediate form, and the test compares only the BCF file
			// rebuilt from it.
			Assert.True(adapter.ConvertBcfToJson(bcf, json));
			Assert.True(adapter.ConvertJsonToBcf(json, back));

			var original = Open(bcf);
			var converted = Open(back);
			Assert.Equal(original.GetVersion(), converted.GetVersion());
			Assert.Equal(Describe(original.GetTopics()), Describe(converted.GetTopics()));
			// A missing JSON input gives false, and the next assertion checks that no BCF file is
			// left behind.
			Assert.False(adapter.ConvertJsonToBcf(PathOf("missing.json"), PathOf("none.bcf")));
			Assert.False(File.Exists(PathOf("none.bcf")));
		}

		[Fact]
		public void EmptyBcfForImportedModels()
		{
			var path = PathOf("empty.bcf");
			// The adapter is given full paths with folders. The names it reports below have both
			// the folder and the extension removed.
			Assert.True(new XbimBcfAdapter(1.0).CreateEmptyBCF(path, new List<string> { "/models/house.ifc", "/models/garage.ifc" }));

			var adapter = Open(path);
			Assert.Equal("1.0", adapter.GetVersion());
			Assert.Equal(new[] { "house", "garage" }, adapter.GetIfcNamesWithoutExtension());
			var topic = Assert.Single(adapter.GetTopics());
			// The new topic takes the first value of each list of the XSD resource.
			Assert.Equal("Comment|Open|Critical", string.Join("|", topic.TopicType, topic.TopicStatus, topic.Priority));
			Assert.Empty(topic.Comments);
		}
	}
}
