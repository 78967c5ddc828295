// Stand-in for the Xbim.BCF library: markup.bcf of a topic (header files, topic fields, comments,
// viewpoint references). What a version does not hold is left null by the caller and is not
// written; the topic type and status may stand both as elements and as attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xbim.BCF.XMLNodes;

namespace Xbim.BCF
{
	public class MarkupXMLFile
	{
		public BCFHeader Header { get; set; }
		public BCFTopic Topic { get; set; }
		public List<BCFComment> Comments { get; set; } = new List<BCFComment>();
		public List<BCFViewpoint> Viewpoints { get; set; } = new List<BCFViewpoint>();

		internal static MarkupXMLFile Read(XElement root)
		{
			var markup = new MarkupXMLFile();

			var header = root.Element("Header");
			if (header != null)
			{
				markup.Header = new BCFHeader();
				// A File keeps only Filename and isExternal. Other File data that the BCF markup
				// schema allows, such as IfcProject, Date and Reference, is dropped on read and
				// never written.
				foreach (var file in header.Elements("File"))
					markup.Header.Files.Add(new BCFFile
					{
						Filename = XmlText.Text(file, "Filename"),
						isExternal = XmlText.Bool(XmlText.Attr(file, "isExternal"), true)
					});
			}

			var topic = root.Element("Topic");
			if (topic != null)
				markup.Topic = BCFTopic.Read(topic);

			foreach (var comment in root.Elements("Comment"))
			{
				var bcfComment = BCFComment.Read(comment);
				// From 2.1 a comment names no topic: it belongs to the topic of its markup.
				if (bcfComment.Topic == null && markup.Topic != null)
					bcfComment.Topic = new AttrIDNode(markup.Topic.Guid);
				markup.Comments.Add(bcfComment);
			}

			foreach (var viewpoint in root.Elements("Viewpoints"))
				markup.Viewpoints.Add(new BCFViewpoint(XmlText.Guid(viewpoint))
				{
					Viewpoint = XmlText.Text(viewpoint, "Viewpoint"),
					Snapshot = XmlText.Text(viewpoint, "Snapshot"),
					Index = XmlText.Int(XmlText.Text(viewpoint, "Index"))
				});

			return markup;
		}

		internal XElement Write()
		{
			var root = new XElement("Markup");

			if (Header != null && Header.Files != null && Header.Files.Count != 0)
				root.Add(new XElement("Header", Header.Files.Select(file =>
					new XElement("File", new XAttribute("isExternal", XmlText.Format(file.isExternal)),
						new XElement("Filename", file.Filename ?? string.Empty)))));

			if (Topic != null)
				root.Add(Topic.Write());

			foreach (var comment in Comments)
				root.Add(comment.Write());

			foreach (var viewpoint in Viewpoints)
			{
				var element = new XElement("Viewpoints");
				XmlText.AddAttr(element, "Guid", viewpoint.ID);
				XmlText.AddElement(element, "Viewpoint", viewpoint.Viewpoint);
				XmlText.AddElement(element, "Snapshot", viewpoint.Snapshot);
				XmlText.AddElement(element, "Index", viewpoint.Index);
				root.Add(element);
			}

			return root;
		}
	}
}

namespace Xbim.BCF.XMLNodes
{
	public class BCFHeader
	{
		public List<BCFFile> Files { get; set; } = new List<BCFFile>();
	}

	/// <summary>
	/// A model file the topic refers to.
	/// </summary>
	public class BCFFile
	{
		public string Filename { get; set; }
		public bool isExternal { get; set; } = true;
	}

	public class BCFTopic
	{
		public Guid Guid { get; set; }
		public string Title { get; set; }
		public string TopicType { get; set; }
		public string TopicStatus { get; set; }
		public string TopicType_attr { get; set; }
		public string TopicStatus_attr { get; set; }
		public string ReferenceLink { get; set; }
		public string Priority { get; set; }
		public int? Index { get; set; }
		public List<string> Labels { get; set; }
		public DateTime? CreationDate { get; set; }
		public string CreationAuthor { get; set; }
		public DateTime? ModifiedDate { get; set; }
		public string ModifiedAuthor { get; set; }
		public DateTime? DueDate { get; set; }
		public string AssignedTo { get; set; }
		public string Stage { get; set; }
		public string Description { get; set; }

		public BCFTopic(Guid guid, string title)
		{
			Guid = guid;
			Title = title;
		}

		/// <summary>
		/// Only the fields listed here are read. The BimSnippet, DocumentReference and RelatedTopic
		/// elements that the BCF schema allows in a topic are dropped.
		/// </summary>
		internal static BCFTopic Read(XElement element)
		{
			var labels = element.Elements("Labels").Select(x => x.Value).ToList();

			return new BCFTopic(XmlText.Guid(element), XmlText.Text(element, "Title"))
			{
				TopicType_attr = XmlText.Attr(element, "TopicType"),
				TopicStatus_attr = XmlText.Attr(element, "TopicStatus"),
				ReferenceLink = XmlText.Text(element, "ReferenceLink"),
				Priority = XmlText.Text(element, "Priority"),
				Index = XmlText.Int(XmlText.Text(element, "Index")),
				Labels = labels.Count != 0 ? labels : null,
				CreationDate = XmlText.Date(XmlText.Text(element, "CreationDate")),
				CreationAuthor = XmlText.Text(element, "CreationAuthor"),
				ModifiedDate = XmlText.Date(XmlText.Text(element, "ModifiedDate")),
				ModifiedAuthor = XmlText.Text(element, "ModifiedAuthor"),
				DueDate = XmlText.Date(XmlText.Text(element, "DueDate")),
				AssignedTo = XmlText.Text(element, "AssignedTo"),
				Stage = XmlText.Text(element, "Stage"),
				Description = XmlText.Text(element, "Description"),
				TopicType = XmlText.Text(element, "TopicType"),
				TopicStatus = XmlText.Text(element, "TopicStatus")
			};
		}

		internal XElement Write()
		{
			var element = new XElement("Topic");
			XmlText.AddAttr(element, "Guid", Guid);
			XmlText.AddAttr(element, "TopicType", TopicType_attr);
			XmlText.AddAttr(element, "TopicStatus", TopicStatus_attr);
			XmlText.AddElement(element, "ReferenceLink", ReferenceLink);
			XmlText.AddElement(element, "Title", Title);
			XmlText.AddElement(element, "Priority", Priority);
			XmlText.AddElement(element, "Index", Index);
			if (Labels != null)
				foreach (var label in Labels)
					XmlText.AddElement(element, "Labels", label);
			XmlText.AddElement(element, "CreationDate", CreationDate);
			XmlText.AddElement(element, "CreationAuthor", CreationAuthor);
			XmlText.AddElement(element, "ModifiedDate", ModifiedDate);
			XmlText.AddElement(element, "ModifiedAuthor", ModifiedAuthor);
			XmlText.AddElement(element, "DueDate", DueDate);
			XmlText.AddElement(element, "AssignedTo", AssignedTo);
			XmlText.AddElement(element, "Stage", Stage);
			XmlText.AddElement(element, "Description", Description);
			XmlText.AddElement(element, "TopicType", TopicType);
			XmlText.AddElement(element, "TopicStatus", TopicStatus);
			return element;
		}
	}

	public class BCFComment
	{
		public Guid Guid { get; set; }
		public string VerbalStatus { get; set; }
		public string Status { get; set; }
		public DateTime Date { get; set; }
		public string Author { get; set; }
		public string Comment { get; set; }
		public AttrIDNode Topic { get; set; }
		public AttrIDNode Viewpoint { get; set; }
		public DateTime? ModifiedDate { get; set; }
		public string ModifiedAuthor { get; set; }

		public BCFComment(Guid guid, Guid? topicGuid, string status, DateTime date, string author, string comment)
		{
			Guid = guid;
			Topic = topicGuid.HasValue ? new AttrIDNode(topicGuid.Value) : null;
			Status = status;
			Date = date;
			Author = author;
			Comment = comment;
		}

		/// <summary>
		/// ReplyToComment, which BCF 2.0 allows in a comment, is not read, so it is lost on a round
		/// trip.
		/// </summary>
		internal static BCFComment Read(XElement element)
		{
			var topic = element.Element("Topic");
			var viewpoint = element.Element("Viewpoint");

			return new BCFComment(XmlText.Guid(element),
				topic != null ? XmlText.Guid(topic) : (Guid?)null,
				XmlText.Text(element, "Status"),
				XmlText.Date(XmlText.Text(element, "Date")) ?? DateTime.MinValue,
				XmlText.Text(element, "Author"),
				XmlText.Text(element, "Comment"))
			{
				VerbalStatus = XmlText.Text(element, "VerbalStatus"),
				Viewpoint = viewpoint != null ? new AttrIDNode(XmlText.Guid(viewpoint)) : null,
				ModifiedDate = XmlText.Date(XmlText.Text(element, "ModifiedDate")),
				ModifiedAuthor = XmlText.Text(element, "ModifiedAuthor")
			};
		}

		internal XElement Write()
		{
			var element = new XElement("Comment");
			XmlText.AddAttr(element, "Guid", Guid);
			XmlText.AddElement(element, "VerbalStatus", VerbalStatus);
			XmlText.AddElement(element, "Status", Status);
			XmlText.AddElement(element, "Date", Date);
			XmlText.AddElement(element, "Author", Author);
			XmlText.AddElement(element, "Comment", Comment);
			if (Topic != null)
				element.Add(new XElement("Topic", new XAttribute("Guid", Topic.ID)));
			if (Viewpoint != null)
				element.Add(new XElement("Viewpoint", new XAttribute("Guid", Viewpoint.ID)));
			XmlText.AddElement(element, "ModifiedDate", ModifiedDate);
			XmlText.AddElement(element, "ModifiedAuthor", ModifiedAuthor);
			return element;
		}
	}

	/// <summary>
	/// A reference to another node by its Guid attribute.
	/// </summary>
	public class AttrIDNode
	{
		public Guid ID { get; set; }

		public AttrIDNode(Guid id)
		{
			ID = id;
		}
	}

	/// <summary>
	/// A viewpoint of the markup: the file names of its visualization and snapshot.
	/// </summary>
	public class BCFViewpoint
	{
		public Guid ID { get; set; }
		public string Viewpoint { get; set; }
		public string Snapshot { get; set; }
		public int? Index { get; set; }

		public BCFViewpoint(Guid id)
		{
			ID = id;
		}
	}
}
