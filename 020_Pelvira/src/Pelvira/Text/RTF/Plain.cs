using System;
using System.Text;

namespace Pelvira.Text.RTF
{
	/// <summary>
	/// A run of text of the tree. Text holds the characters themselves; ToString writes them back
	/// as RTF.
	/// </summary>
	public class Plain : Fragment
	{
		private string text;

		public Plain() : this("")
		{
		}

		public Plain(string text)
		{
			this.text = text ?? "";
		}

		/// <param name="text">The text.</param>
		/// <param name="escaped">True when the text is written as RTF (\{, \'e0, \u1087?), as
		/// ToString gives it; it is read back to its characters.</param>
		public Plain(string text, bool escaped) : this(text)
		{
			if (escaped && this.text.IndexOf('\\') >= 0)
				this.text = Node.Parse("{" + this.text + "}").PlainText;
		}

		public string Text
		{
			get { return this.text; }
			set { this.text = value ?? ""; }
		}

		public override object Clone()
		{
			return new Plain(this.text);
		}

		/// <summary>
		/// The text as RTF: \, { and } escaped, characters past ASCII as \uN?.
		/// </summary>
		public override string ToString()
		{
			return ToString(false);
		}

		/// <param name="breaks">True also writes line breaks as \par and tabs as \tab, for a
		/// plain text of several lines.</param>
		public string ToString(bool breaks)
		{
			StringBuilder sb = new StringBuilder(this.text.Length);
			foreach (char c in this.text)
			{
				if (c == '\\' || c == '{' || c == '}')
					sb.Append('\\').Append(c);
				else if (breaks && c == '\n')
					sb.Append("\\par ");
				else if (breaks && c == '\t')
					sb.Append("\\tab ");
				else if (breaks && c == '\r')
					continue;
				else if (c > 127)
					sb.Append("\\u").Append((short)c).Append('?');
				else
					sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
