// Stand-in for the Xbim.BCF library, which is not served: a BCF file is a zip holding bcf.version
// and one folder per topic (named after the topic GUID) with markup.bcf, the viewpoints (.bcfv)
// and their snapshots (.png). Visualizations and snapshots are keyed by file name without
// extension, as the panel names them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Xbim.BCF.XMLNodes;

namespace Xbim.BCF
{
	public class BCF
	{
		private const string VersionFileName = "bcf.version";
		private const string MarkupFileName = "markup.bcf";
		private const string ViewpointExtension = ".bcfv";
		private const string SnapshotExtension = ".png";

		public VersionXMLFile Version { get; set; }
		public List<Topic> Topics { get; set; } = new List<Topic>();

		/// <summary>
		/// Reads a BCF zip; a file without bcf.version has no Version. Viewpoints are read in the
		/// form of their version: below 2.1 with flagged components, from 2.1 with visibility,
		/// selection and coloring lists.
		/// </summary>
		public static BCF Deserialize(Stream stream)
		{
			var bcf = new BCF();

			using (var zip = new ZipArchive(stream, ZipArchiveMode.Read, true))
			{
				var versionEntry = zip.Entries.FirstOrDefault(e => e.FullName == VersionFileName);
				if (versionEntry != null)
					bcf.Version = VersionXMLFile.Read(LoadXml(versionEntry));

				bool isLower_2_1 = bcf.Version == null || ParseVersion(bcf.Version.VersionId) < 2.1;

				var folders = zip.Entries
					.Where(e => FolderOf(e) != null && e.Name.Length != 0)
					.GroupBy(FolderOf);

				foreach (var folder in folders)
				{
					var markupEntry = folder.FirstOrDefault(e => e.Name == MarkupFileName);
					if (markupEntry == null)
						continue;

					var topic = new Topic { Markup = MarkupXMLFile.Read(LoadXml(markupEntry)) };

					foreach (var entry in folder)
					{
						var extension = Path.GetExtension(entry.Name).ToLowerInvariant();
						var key = Path.GetFileNameWithoutExtension(entry.Name);

						if (extension == ViewpointExtension)
						{
							var xml = LoadXml(entry);
							VisualizationXMLFile visualization = isLower_2_1
								? (VisualizationXMLFile)VisualizationXMLFile_lower_2_1.Read(xml)
								: VisualizationXMLFile_2_1.Read(xml);
							topic.Visualizations.Add(new KeyValuePair<string, VisualizationXMLFile>(key, visualization));
						}
						else if (extension == SnapshotExtension || extension == ".jpg" || extension == ".jpeg")
						{
							using (var entryStream = entry.Open())
							using (var bytes = new MemoryStream())
							{
								entryStream.CopyTo(bytes);
								topic.Snapshots.Add(new KeyValuePair<string, byte[]>(key, bytes.ToArray()));
							}
						}
					}

					bcf.Topics.Add(topic);
				}
			}

			return bcf;
		}

		/// <summary>
		/// Writes the BCF zip into a new stream positioned at its start.
		/// </summary>
		public Stream Serialize()
		{
			var stream = new MemoryStream();

			using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
			{
				if (Version != null)
					SaveXml(zip, VersionFileName, Version.Write());

				foreach (var topic in Topics)
				{
					var folder = topic.Markup.Topic.Guid.ToString() + "/";

					SaveXml(zip, folder + MarkupFileName, topic.Markup.Write());

					foreach (var visualization in topic.Visualizations)
						SaveXml(zip, folder + visualization.Key + ViewpointExtension, visualization.Value.Write());

					foreach (var snapshot in topic.Snapshots)
					{
						if (snapshot.Value == null)
							continue;

						using (var entryStream = zip.CreateEntry(folder + snapshot.Key + SnapshotExtension).Open())
							entryStream.Write(snapshot.Value, 0, snapshot.Value.Length);
					}
				}
			}

			stream.Position = 0;
			return stream;
		}

		private static string FolderOf(ZipArchiveEntry entry)
		{
			var path = entry.FullName.Replace('\\', '/');
			var slash = path.IndexOf('/');
			return slash > 0 ? path.Substring(0, slash) : null;
		}

		private static XElement LoadXml(ZipArchiveEntry entry)
		{
			using (var entryStream = entry.Open())
				return XDocument.Load(entryStream).Root;
		}

		private static void SaveXml(ZipArchive zip, string name, XElement root)
		{
			using (var entryStream = zip.CreateEntry(name).Open())
				new XDocument(new XDeclaration("1.0", "UTF-8", null), root).Save(entryStream);
		}

		internal static double ParseVersion(string versionId)
		{
			double version;
			return double.TryParse(versionId, NumberStyles.Any, CultureInfo.InvariantCulture, out version) ? version : 1.0;
		}
	}

	/// <summary>
	/// One topic folder: its markup, its snapshots and its viewpoints, keyed by file name without
	/// extension.
	/// </summary>
	public class Topic
	{
		public MarkupXMLFile Markup { get; set; }
		public List<KeyValuePair<string, byte[]>> Snapshots { get; set; } = new List<KeyValuePair<string, byte[]>>();
		public List<KeyValuePair<string, VisualizationXMLFile>> Visualizations { get; set; } = new List<KeyValuePair<string, VisualizationXMLFile>>();
	}

	/// <summary>
	/// bcf.version: &lt;Version VersionId="2.1"&gt;&lt;DetailedVersion&gt;2.1&lt;/DetailedVersion&gt;&lt;/Version&gt;.
	/// </summary>
	public class VersionXMLFile
	{
		public string VersionId { get; set; }

		public VersionXMLFile(string versionId)
		{
			VersionId = versionId;
		}

		internal static VersionXMLFile Read(XElement root)
		{
			return new VersionXMLFile(XmlText.Attr(root, "VersionId") ?? XmlText.Text(root, "DetailedVersion"));
		}

		internal XElement Write()
		{
			return new XElement("Version", new XAttribute("VersionId", VersionId ?? string.Empty),
				new XElement("DetailedVersion", VersionId ?? string.Empty));
		}
	}
}
