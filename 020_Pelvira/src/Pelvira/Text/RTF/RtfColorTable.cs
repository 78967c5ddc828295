/*
 * Read-only list of colors written out as an RTF \colortbl group; a null list becomes an empty
 * table, and an empty table writes nothing.
 */
namespace Pelvira.Text.Rtf
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;

	/// <summary>
	/// RTFの色テーブルを表現するクラス.
	/// </summary>
	public class RtfColorTable : ReadOnlyCollection<RtfColor>
	{
		public RtfColorTable(IList<RtfColor> list)
			: base((list != null) ? (list) : (new List<RtfColor>()))
		{

		}

		public string ToRtf()
		{
			if(Count == 0)
			{
				return string.Empty;
			}

			McStringBuilder builder = new McStringBuilder();
			builder.Append(@"{\colortbl ");

			// Each entry ends with ';', so Default followed by red gives "{\colortbl
			// ;\red255\green0\blue0;}".
			foreach(RtfColor color in this)
			{
				builder.Append(color.ToRtf() + ';');
			}

			builder.Append('}');
			return builder.Text;
		}
	}
}
