using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace Pelvira.Text.RTF
{
	/// <summary>
	/// An RTF group {...}: its tags, texts and subgroups in the order written. A control word's
	/// delimiting space stands as a Plain " " of its own right after the Tag, so ToString gives
	/// the source back.
	/// </summary>
	public class Node : Fragment
	{
		/// <summary>
		/// The fragments of a group: a read-only list that also reads as an array.
		/// </summary>
		public sealed class FragmentList : ReadOnlyCollection<Fragment>
		{
			internal FragmentList(IList<Fragment> list) : base(list)
			{
			}

			public int Length
			{
				get { return Count; }
			}

			public static implicit operator Fragment[](FragmentList list)
			{
				Fragment[] result = new Fragment[list.Count];
				list.CopyTo(result, 0);
				return result;
			}
		}

		/// <summary>
		/// Destinations whose text is no text of the document.
		/// </summary>
		private static readonly string[] hidden = { "*", "fonttbl", "colortbl", "stylesheet", "info", "pict", "listtable", "listoverridetable" };

		private readonly List<Fragment> fragments = new List<Fragment>();
		private readonly FragmentList view;

		public Node()
		{
			this.view = new FragmentList(this.fragments);
		}

		public FragmentList Fragments
		{
			get { return this.view; }
		}

		/// <summary>
		/// The code page of \ansicpg in this group, else that of the enclosing group.
		/// </summary>
		protected override Encoding Encoding
		{
			get
			{
				foreach (Fragment f in this.fragments)
				{
					Tag tag = f as Tag;
					if (tag != null && tag.Name == "ansicpg" && tag.Parameter > 0)
					{
						try { return Encoding.GetEncoding(tag.Parameter); }
						catch (Exception) { break; }
					}
				}
				return base.Encoding;
			}
		}

		public void InsertFragment(int index, Fragment fragment)
		{
			if (index < 0)
				index = 0;
			this.fragments.Insert(index, fragment);
			fragment.Parent = this;
		}

		public void RemoveFragment(int index)
		{
			this.fragments[index].Parent = null;
			this.fragments.RemoveAt(index);
		}

		/// <summary>
		/// Adds the other text at the end as a subgroup, so its formatting stays its own.
		/// </summary>
		public void Append(Node node)
		{
			InsertFragment(this.fragments.Count, node);
		}

		/// <summary>
		/// Inserts the RTF group text at the given position of PlainText; the text there is split.
		/// Past the end, the group goes at the end of this group.
		/// </summary>
		public void InsertAtTextPosition(int position, string rtf)
		{
			Node group = Parse(rtf);
			foreach (Plain plain in PlainTextFragments)
			{
				if (position > plain.Text.Length)
				{
					position -= plain.Text.Length;
					continue;
				}
				Node owner = plain.Parent;
				int index = owner.fragments.IndexOf(plain);
				if (position < plain.Text.Length)
				{
					owner.InsertFragment(index + 1, new Plain(plain.Text.Substring(position)));
					plain.Text = plain.Text.Substring(0, position);
				}
				owner.InsertFragment(index + 1, group);
				return;
			}
			Append(group);
		}

		/// <summary>
		/// Removes every tag of this name from the group and its subgroups.
		/// </summary>
		public void RemoveAllTags(string name)
		{
			for (int i = this.fragments.Count - 1; i >= 0; i--)
			{
				if (this.fragments[i] is Tag && (this.fragments[i] as Tag).Name == name)
					RemoveFragment(i);
				else if (this.fragments[i] is Node)
					(this.fragments[i] as Node).RemoveAllTags(name);
			}
		}

		/// <summary>
		/// The texts of the document in order, without the delimiting spaces of control words and
		/// without the texts of font, colour and other non-text destinations.
		/// </summary>
		public Plain[] PlainTextFragments
		{
			get
			{
				List<Plain> result = new List<Plain>();
				CollectPlain(result);
				return result.ToArray();
			}
		}

		public string PlainText
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (Plain plain in PlainTextFragments)
					sb.Append(plain.Text);
				return sb.ToString();
			}
		}

		private void CollectPlain(List<Plain> result)
		{
			if (this.fragments.Count > 0 && this.fragments[0] is Tag && Array.IndexOf(hidden, (this.fragments[0] as Tag).Name) >= 0)
				return;
			for (int i = 0; i < this.fragments.Count; i++)
			{
				Fragment f = this.fragments[i];
				if (f is Node)
					(f as Node).CollectPlain(result);
				else if (f is Plain && !((f as Plain).Text == " " && i > 0 && this.fragments[i - 1] is Tag))
					result.Add(f as Plain);
			}
		}

		public override object Clone()
		{
			Node node = new Node();
			foreach (Fragment f in this.fragments)
				node.InsertFragment(node.fragments.Count, (Fragment)f.Clone());
			return node;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("{");
			foreach (Fragment f in this.fragments)
				sb.Append(f.ToString());
			return sb.Append('}').ToString();
		}

		#region Parsing

		public static Node Parse(string text)
		{
			return Parse(text, 0, false, false);
		}

		/// <param name="check">True returns null, instead of throwing, for a text that is no RTF
		/// document {\rtf ...}.</param>
		public static Node Parse(string text, bool check)
		{
			return Parse(text, 0, check, check);
		}

		/// <summary>
		/// Reads the group that starts at the first '{' from start on; only white space may follow
		/// it.
		/// </summary>
		/// <param name="safe">True returns null instead of throwing FormatException.</param>
		/// <param name="document">True asks for an RTF document, a group that starts with \rtf.</param>
		public static Node Parse(string text, int start, bool safe, bool document)
		{
			try
			{
				int i = start;
				SkipSpace(text, ref i);
				if (text == null || i >= text.Length || text[i] != '{')
					throw new FormatException("RTF text must start with '{'.");
				i++;
				Node root = new Node();
				root.Read(text, ref i);
				SkipSpace(text, ref i);
				if (i < text.Length)
					throw new FormatException("Text after the closing '}' at " + i + ".");
				if (document && !(root.fragments.Count > 0 && root.fragments[0] is Tag && (root.fragments[0] as Tag).Name == "rtf"))
					throw new FormatException("RTF document must start with \\rtf.");
				return root;
			}
			catch (FormatException)
			{
				if (safe)
					return null;
				throw;
			}
		}

		/// <summary>
		/// A document holding the text as it is.
		/// </summary>
		public static Node ParsePlain(string text)
		{
			return Parse("{\\rtf1 " + new Plain(text).ToString() + "}");
		}

		/// <summary>
		/// The RTF document of the text, or, when it is none, a document holding the text as it is.
		/// </summary>
		public static Node ForceParse(string text)
		{
			return Parse(text, true) ?? ParsePlain(text);
		}

		private static void SkipSpace(string text, ref int i)
		{
			while (text != null && i < text.Length && (char.IsWhiteSpace(text[i]) || text[i] == '\0'))
				i++;
		}

		/// <summary>
		/// Reads the group's content from text[i], just after its '{', to its '}'.
		/// </summary>
		private void Read(string text, ref int i)
		{
			StringBuilder run = new StringBuilder();
			List<byte> bytes = new List<byte>();
			int uc = 1;
			while (true)
			{
				if (i >= text.Length)
					throw new FormatException("RTF group is not closed.");
				char c = text[i];
				if (c == '{' || c == '}')
				{
					Flush(run, bytes);
					i++;
					if (c == '}')
						return;
					Node child = new Node();
					InsertFragment(this.fragments.Count, child);
					child.Read(text, ref i);
				}
				else if (c == '\\')
				{
					if (++i >= text.Length)
						throw new FormatException("RTF text ends with '\\'.");
					c = text[i];
					if (c == '\\' || c == '{' || c == '}')
					{
						DecodeBytes(run, bytes);
						run.Append(c);
						i++;
					}
					else if (c == '\'')
					{
						bytes.Add(ReadHex(text, ref i));
					}
					else if (c == 'u' && i + 1 < text.Length && (char.IsDigit(text[i + 1]) || text[i + 1] == '-'))
					{
						Tag u = Tag.Read(text, ref i);
						if (i < text.Length && text[i] == ' ')
							i++;
						DecodeBytes(run, bytes);
						run.Append((char)(ushort)(short)u.Parameter);
						SkipAlternate(text, ref i, uc);
					}
					else if (c == '\r' || c == '\n')
					{
						Flush(run, bytes);
						InsertFragment(this.fragments.Count, Tag.Parse("\\par"));
						i++;
					}
					else
					{
						Flush(run, bytes);
						Tag tag = Tag.Read(text, ref i);
						if (tag.Name == "uc")
							uc = tag.Parameter;
						InsertFragment(this.fragments.Count, tag);
						if (char.IsLetter(tag.Name[0]) && i < text.Length && text[i] == ' ')
						{
							InsertFragment(this.fragments.Count, new Plain(" "));
							i++;
						}
					}
				}
				else
				{
					if (c != '\r' && c != '\n')
					{
						DecodeBytes(run, bytes);
						run.Append(c);
					}
					i++;
				}
			}
		}

		private static byte ReadHex(string text, ref int i)
		{
			if (i + 2 >= text.Length)
				throw new FormatException("RTF text ends inside \\'.");
			byte b;
			if (!byte.TryParse(text.Substring(i + 1, 2), System.Globalization.NumberStyles.HexNumber, null, out b))
				throw new FormatException("Bad \\' escape at " + i + ".");
			i += 3;
			return b;
		}

		/// <summary>
		/// Skips the characters that stand for \uN in readers without Unicode: \ucN of them, a \'hh
		/// counting as one.
		/// </summary>
		private static void SkipAlternate(string text, ref int i, int count)
		{
			for (int k = 0; k < count && i < text.Length; k++)
			{
				if (text[i] == '{' || text[i] == '}')
					return;
				if (text[i] == '\\')
				{
					if (i + 1 < text.Length && text[i + 1] == '\'')
					{
						i++;
						ReadHex(text, ref i);
					}
					else
						return;
				}
				else
					i++;
			}
		}

		private void DecodeBytes(StringBuilder run, List<byte> bytes)
		{
			if (bytes.Count == 0)
				return;
			run.Append(Encoding.GetString(bytes.ToArray()));
			bytes.Clear();
		}

		private void Flush(StringBuilder run, List<byte> bytes)
		{
			DecodeBytes(run, bytes);
			if (run.Length == 0)
				return;
			InsertFragment(this.fragments.Count, new Plain(run.ToString()));
			run.Length = 0;
		}

		#endregion
	}
}
