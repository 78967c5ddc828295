using System;
using System.Globalization;

namespace Pelvira.Text.RTF
{
	/// <summary>
	/// An RTF control word (\b, \fs24, \par) or control symbol (\*, \~) of the tree.
	/// </summary>
	public class Tag : Fragment
	{
		private string name;
		private string parameter;

		private Tag(string name, string parameter)
		{
			this.name = name;
			this.parameter = parameter ?? "";
		}

		/// <summary>
		/// The control word without its backslash and parameter: "fs" for \fs24, "*" for \*.
		/// </summary>
		public string Name
		{
			get { return this.name; }
		}

		/// <summary>
		/// The numeric parameter as written ("24" for \fs24, "0" for \b0); empty when the word has
		/// none.
		/// </summary>
		public string StringParameter
		{
			get { return this.parameter; }
		}

		/// <summary>
		/// The numeric parameter; 0 when the word has none.
		/// </summary>
		public int Parameter
		{
			get
			{
				int value;
				return int.TryParse(this.parameter, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value) ? value : 0;
			}
			set { this.parameter = value.ToString(CultureInfo.InvariantCulture); }
		}

		/// <summary>
		/// Reads one control word or symbol, such as @"\fs24" or @"\*".
		/// </summary>
		public static Tag Parse(string text)
		{
			if (text == null || text.Length < 2 || text[0] != '\\')
				throw new FormatException("Not an RTF control word: " + text);
			int i = 1;
			Tag tag = Read(text, ref i);
			if (i < text.Length && !(i == text.Length - 1 && text[i] == ' '))
				throw new FormatException("Not an RTF control word: " + text);
			return tag;
		}

		/// <summary>
		/// Reads the control word or symbol that starts at text[i], just after its backslash, and
		/// leaves i on the character after it (the delimiting space is not taken).
		/// </summary>
		internal static Tag Read(string text, ref int i)
		{
			int start = i;
			while (i < text.Length && IsLetter(text[i]))
				i++;
			if (i == start)
				return new Tag(text[i++].ToString(), null);
			string name = text.Substring(start, i - start);
			int p = i;
			if (i < text.Length && text[i] == '-')
				i++;
			while (i < text.Length && char.IsDigit(text[i]))
				i++;
			if (i == p + 1 && text[p] == '-')
				i = p;
			return new Tag(name, text.Substring(p, i - p));
		}

		private static bool IsLetter(char c)
		{
			return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
		}

		public override object Clone()
		{
			return new Tag(this.name, this.parameter);
		}

		public override string ToString()
		{
			return "\\" + this.name + this.parameter;
		}
	}
}
