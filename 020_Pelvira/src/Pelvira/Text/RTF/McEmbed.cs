/*
 * Holds a type, named fields and a value, and writes them out as one RTF-style group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Pelvira.Text.RTF
{
	[Serializable()]
	public class McEmbed
	{
		public McEmbed()
		{
			this.fields = new Dictionary<string, string>();
			this.type = null;
		}
		private Dictionary<string, string> fields;
		public Dictionary<string, string> Fields
		{
			get { return this.fields; }
		}
		private string type;
		public string Type
		{
			get { return this.type; }
			set { this.type = value; }
		}
		private string value;
		public string Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		public override string ToString()
		{
			// Output follows a fixed order: the opening control, an optional \mc type, one
			// {\*\mc...} group per field in dictionary order, an optional {\mcval ...} group, then
			// the closing brace. For example, Type "x", Fields {a:"1"} and Value "v" give
			// {\mcembed\mcx{\*\mca 1}{\mcval v}}.
			StringBuilder sb = new StringBuilder("{\\mcembed");
			// A null or empty type, which is the constructor default, writes no \mc control.
			if (!string.IsNullOrEmpty(this.type))
			{
				sb.Append("\\mc");
				sb.Append(this.type);
			}
			foreach(var kv in this.fields)
			{
				sb.Append("{\\*\\mc");
				sb.Append(kv.Key);
				sb.Append(' ');
				sb.Append(kv.Value);
				sb.Append("}");
			}
			if(!string.IsNullOrEmpty(this.value))
			{
				sb.Append("{\\mcval ");
				sb.Append(this.value);
				sb.Append("}");
			}
			sb.Append("}");
			return sb.ToString();
		}
	}
}
