// Example of the BCF core of the issues panel (017, LorraLix): the BCF file beside the program is
// read (topics, comments, viewpoints), a topic is changed, written back as BCF 2.1 and as JSON,
// and both results are read back.
using System;
using System.IO;
using BcfAdapter;
using BcfElementClasses;
using BcfWpf;

internal static class Program
{
	private static void Main()
	{
		string folder = AppDomain.CurrentDomain.BaseDirectory;
		string bcf21 = Path.Combine(folder, "BcfRoundTrip.2.1.bcf"), json = Path.Combine(folder, "BcfRoundTrip.json"), fromJson = json + ".bcf";
		// What the panel loads first: the values offered for a topic's type, status and priority.
		XsdConverter.LoadValuesFromXsdToCollections(LorraLix.Properties.Resources.extension);

		var adapter = new XbimBcfAdapter(1.0);
		adapter.Read(Path.Combine(folder, "BcfRoundTrip.bcf"));
		var topics = adapter.GetTopics();
		CustomTopic topic = topics[0];
		Show("read", adapter.GetVersion(), topic);
		topic.TopicStatus = topic.TopicStatusValues[1];
		topic.Comments.Add(new CustomComment(topic.Guid) { Author = "igor", Comment = "Duct moved under the beam" });
		adapter.Write(topics, bcf21, "2.1");
		adapter.ConvertBcfToJson(bcf21, json);

		var written = new XbimBcfAdapter(1.0);
		written.Read(bcf21);
		Show("read back from " + Path.GetFileName(bcf21), written.GetVersion(), written.GetTopics()[0]);
		written.ConvertJsonToBcf(json, fromJson);
		written.Read(fromJson);
		Show("read back from " + Path.GetFileName(json), written.GetVersion(), written.GetTopics()[0]);
	}

	private static void Show(string what, string version, CustomTopic topic)
	{
		Console.WriteLine(what + " (BCF " + version + "):");
		Console.WriteLine("  topic: " + topic.Title + " | " + topic.TopicType + " | " + topic.TopicStatus + " | " + topic.Priority + " | " + topic.AssignedTo);
		foreach (var comment in topic.Comments)
			Console.WriteLine("  comment: " + comment.Author + ": " + comment.Comment + (comment.Viewpoints.Count > 0 ? " (with its viewpoint)" : ""));
		foreach (var viewpoint in topic.Viewpoints)
		{
			Vector3D eye = viewpoint.PerspectiveCamera.CameraViewPoint;
			Console.WriteLine("  viewpoint: camera at " + eye.X + "," + eye.Y + "," + eye.Z + ", " + viewpoint.SelectedComponents.Count + " selected");
		}
	}
}
