// Stand-in for the native engine's BIM access service (behind McBimAccess): the IFC files imported
// into each document, read from their STEP text into nodes (the objects with a GlobalId, their
// aggregation and containment tree, their attributes, property and quantity sets, and the meshes
// of their geometry: RestBimGeometry.cs), the visibility of the nodes and the hash of each file as
// it was imported. No drawing objects are made from IFC geometry, so nodes have no handle (0).
// Compiled into the core.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Pelvira.Engine
{
	internal static partial class NativeBimAccess
	{
		internal sealed class IfcNode
		{
			public Guid Id;
			public int StepId;
			/// <summary>The handle of the node's drawing object; 0, as no drawing objects are made from IFC.</summary>
			public long Handle;
			public string Name, Type;
			public bool Visible = true;
			public readonly List<int> Children = new List<int>();
			/// <summary>Category, name and value of each property: attributes first, then property sets.</summary>
			public readonly List<Tuple<string, string, object>> Properties = new List<Tuple<string, string, object>>();
			/// <summary>The positions (x, y, z each) and triangles (indices of positions) of each mesh (RestBimGeometry.cs).</summary>
			public readonly List<Tuple<double[], int[]>> Meshes = new List<Tuple<double[], int[]>>();
		}

		internal sealed class IfcFile
		{
			public string Path, Hash;
			public List<IfcNode> Nodes;
		}

		/// <summary>A reference to another record of the STEP file (#n).</summary>
		private struct StepRef
		{
			public int Id;
		}

		private static readonly Dictionary<object, List<IfcFile>> documents = new Dictionary<object, List<IfcFile>>();

		/// <summary>The category of the attributes of a node (IfcType, Name, GlobalId, IfcId).</summary>
		internal const string AttributesCategory = "IFC";

		public static List<IfcFile> Files(object document)
		{
			List<IfcFile> files;
			if (!documents.TryGetValue(document, out files))
				documents[document] = files = new List<IfcFile>();
			return files;
		}

		public static IfcFile Find(object document, string path)
		{
			return Files(document).FirstOrDefault(f => string.Equals(f.Path, path, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Reads the file into the document; false where it is missing, imported or no IFC.</summary>
		public static bool Import(object document, string path)
		{
			if (!File.Exists(path) || Find(document, path) != null)
				return false;
			List<IfcNode> nodes = Read(File.ReadAllText(path));
			if (nodes == null)
				return false;
			Files(document).Add(new IfcFile { Path = path, Hash = FileHash(path), Nodes = nodes });
			return true;
		}

		public static bool Remove(object document, string path)
		{
			return Files(document).RemoveAll(f => string.Equals(f.Path, path, StringComparison.OrdinalIgnoreCase)) > 0;
		}

		/// <summary>The SHA-256 of the file's bytes in hex; null where the file cannot be read.</summary>
		public static string FileHash(string path)
		{
			try
			{
				using (SHA256 sha = SHA256.Create())
				using (FileStream stream = File.OpenRead(path))
					return string.Concat(sha.ComputeHash(stream).Select(b => b.ToString("x2")));
			}
			catch (IOException)
			{
				return null;
			}
			catch (UnauthorizedAccessException)
			{
				return null;
			}
		}

		/// <summary>The nodes of an IFC file (STEP, ISO 10303-21); null where it has no DATA section.</summary>
		internal static List<IfcNode> Read(string text)
		{
			int data = text.IndexOf("DATA;", StringComparison.Ordinal);
			if (!text.TrimStart().StartsWith("ISO-10303-21", StringComparison.Ordinal) || data < 0)
				return null;
			Dictionary<int, Tuple<string, List<object>>> records = new Dictionary<int, Tuple<string, List<object>>>();
			int pos = data + 5;
			while (true)
			{
				pos = text.IndexOf('#', pos);
				int end = text.IndexOf("ENDSEC;", pos < 0 ? data : pos, StringComparison.Ordinal);
				if (pos < 0 || (end >= 0 && end < pos))
					break;
				int eq = text.IndexOf('=', pos);
				int id = int.Parse(text.Substring(pos + 1, eq - pos - 1).Trim(), CultureInfo.InvariantCulture);
				pos = eq + 1;
				Skip(text, ref pos);
				int open = text.IndexOf('(', pos);
				string type = text.Substring(pos, open - pos).Trim();
				pos = open;
				records[id] = Tuple.Create(type, (List<object>)Value(text, ref pos));
				pos = text.IndexOf(';', pos) + 1;
			}

			List<IfcNode> nodes = new List<IfcNode>();
			Dictionary<int, int> index = new Dictionary<int, int>();
			foreach (KeyValuePair<int, Tuple<string, List<object>>> r in records.OrderBy(r => r.Key))
			{
				string type = r.Value.Item1;
				List<object> args = r.Value.Item2;
				string globalId = args.Count > 2 ? args[0] as string : null;
				if (globalId == null || globalId.Length != 22 || type.StartsWith("IFCREL", StringComparison.Ordinal)
					|| type == "IFCPROPERTYSET" || type == "IFCELEMENTQUANTITY" || type.EndsWith("TYPE", StringComparison.Ordinal))
					continue;
				IfcNode node = new IfcNode { Id = DecodeGlobalId(globalId), StepId = r.Key, Name = args[2] as string ?? "", Type = type };
				node.Properties.Add(Tuple.Create(AttributesCategory, "IfcType", (object)type));
				node.Properties.Add(Tuple.Create(AttributesCategory, "Name", (object)node.Name));
				node.Properties.Add(Tuple.Create(AttributesCategory, "GlobalId", (object)globalId));
				node.Properties.Add(Tuple.Create(AttributesCategory, "IfcId", (object)r.Key));
				node.Meshes.AddRange(Meshes(records, args));
				index[r.Key] = nodes.Count;
				nodes.Add(node);
			}

			foreach (Tuple<string, List<object>> r in records.Values)
			{
				List<object> args = r.Item2;
				if (r.Item1 == "IFCRELAGGREGATES" || r.Item1 == "IFCRELNESTS")
					Link(nodes, index, args[4], args[5]);
				else if (r.Item1 == "IFCRELCONTAINEDINSPATIALSTRUCTURE")
					Link(nodes, index, args[5], args[4]);
				else if (r.Item1 == "IFCRELDEFINESBYPROPERTIES" && args[5] is StepRef)
				{
					Tuple<string, List<object>> set;
					if (!records.TryGetValue(((StepRef)args[5]).Id, out set) || (set.Item1 != "IFCPROPERTYSET" && set.Item1 != "IFCELEMENTQUANTITY"))
						continue;
					foreach (StepRef p in ((List<object>)set.Item2[set.Item1 == "IFCPROPERTYSET" ? 4 : 5]).OfType<StepRef>())
					{
						Tuple<string, List<object>> property;
						string name;
						object value;
						if (!records.TryGetValue(p.Id, out property) || !PropertyValue(property, out name, out value))
							continue;
						foreach (StepRef o in ((List<object>)args[4]).OfType<StepRef>())
							if (index.ContainsKey(o.Id))
								nodes[index[o.Id]].Properties.Add(Tuple.Create(set.Item2[2] as string ?? "", name, value));
					}
				}
			}
			return nodes;
		}

		private static void Link(List<IfcNode> nodes, Dictionary<int, int> index, object parent, object children)
		{
			if (!(parent is StepRef) || !index.ContainsKey(((StepRef)parent).Id) || !(children is List<object>))
				return;
			foreach (StepRef child in ((List<object>)children).OfType<StepRef>())
				if (index.ContainsKey(child.Id))
					nodes[index[((StepRef)parent).Id]].Children.Add(index[child.Id]);
		}

		private static void Skip(string text, ref int pos)
		{
			while (pos < text.Length && char.IsWhiteSpace(text[pos]))
				pos++;
		}

		/// <summary>
		/// One value of a record: a list, a string, a reference, a number, an enumeration (its
		/// name), null for $ and *, or the inner value of a typed value such as IFCLABEL('x').
		/// </summary>
		private static object Value(string text, ref int pos)
		{
			Skip(text, ref pos);
			char c = text[pos];
			if (c == '(')
			{
				List<object> list = new List<object>();
				pos++;
				Skip(text, ref pos);
				while (text[pos] != ')')
				{
					list.Add(Value(text, ref pos));
					Skip(text, ref pos);
					if (text[pos] == ',')
						pos++;
				}
				pos++;
				return list;
			}
			if (c == '\'')
			{
				StringBuilder s = new StringBuilder();
				for (pos++; ; pos++)
				{
					if (text[pos] == '\'' && (pos + 1 >= text.Length || text[pos + 1] != '\''))
						break;
					if (text[pos] == '\'')
						pos++;
					s.Append(text[pos]);
				}
				pos++;
				return s.ToString();
			}
			if (c == '$' || c == '*')
			{
				pos++;
				return null;
			}
			if (c == '#')
			{
				int start = ++pos;
				while (char.IsDigit(text[pos]))
					pos++;
				return new StepRef { Id = int.Parse(text.Substring(start, pos - start), CultureInfo.InvariantCulture) };
			}
			if (c == '.')
			{
				int end = text.IndexOf('.', pos + 1);
				string name = text.Substring(pos + 1, end - pos - 1);
				pos = end + 1;
				return name == "T" ? (object)true : name == "F" ? (object)false : name;
			}
			int from = pos;
			while (pos < text.Length && text[pos] != ',' && text[pos] != ')' && text[pos] != '(')
				pos++;
			string word = text.Substring(from, pos - from).Trim();
			if (pos < text.Length && text[pos] == '(')
			{
				List<object> inner = (List<object>)Value(text, ref pos);
				return inner.Count == 1 ? inner[0] : inner;
			}
			return double.Parse(word, CultureInfo.InvariantCulture);
		}

		/// <summary>The GUID of an IFC GlobalId: 22 characters, 6 bits each, the first carrying 2.</summary>
		internal static Guid DecodeGlobalId(string globalId)
		{
			const string digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";
			byte[] bytes = new byte[16];
			foreach (char c in globalId)
			{
				// bytes = bytes * 64 + digit, big-endian.
				int carry = digits.IndexOf(c);
				for (int i = 15; i >= 0; i--)
				{
					int v = bytes[i] * 64 + carry;
					bytes[i] = (byte)v;
					carry = v >> 8;
				}
			}
			// Guid keeps its first three fields little-endian.
			Array.Reverse(bytes, 0, 4);
			Array.Reverse(bytes, 4, 2);
			Array.Reverse(bytes, 6, 2);
			return new Guid(bytes);
		}
	}
}
