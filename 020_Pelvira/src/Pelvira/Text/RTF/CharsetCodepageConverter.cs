/*
 * Converts between charset numbers and codepage numbers using two dictionaries filled once by the
 * static constructor. The lookups use the dictionary indexer, so a value that is not in the table
 * throws KeyNotFoundException instead of returning a default.
 */
using System.Collections.Generic;

namespace Pelvira.Text.RTF
{
	public static class CharsetCodepageConverter
	{
		static Dictionary<int, int> cp2cs = new Dictionary<int, int>();
		static Dictionary<int, int> cs2cp = new Dictionary<int, int>();
		/// <summary>
		/// Each pair is written in both directions. A later call with the same key would overwrite
		/// the earlier entry in that dictionary.
		/// </summary>
		static void add(int charset, int codepage)
		{
			cp2cs[codepage] = charset;
			cs2cp[charset] = codepage;
		}
		/// <summary>
		/// Every codepage in this table is distinct, so the two dictionaries are exact inverses.
		/// </summary>
		static CharsetCodepageConverter()
		{
			add(0, 1252);
			add(1, 0);
			add(2, 42);
			add(77, 10000);
			add(78, 10001);
			add(79, 10003);
			add(80, 10008);
			add(81, 10002);
			add(83, 10005);
			add(84, 10004);
			add(85, 10006);
			add(86, 10081);
			add(87, 10021);
			add(88, 10029);
			add(89, 10007);
			add(128, 932);
			add(129, 949);
			add(130, 1361);
			add(134, 936);
			add(136, 950);
			add(161, 1253);
			add(162, 1254);
			add(163, 1258);
			add(177, 1255);
			add(178, 1256);
			add(186, 1257);
			add(204, 1251);
			add(222, 874);
			add(238, 1250);
			add(254, 437);
			add(255, 850);
		}
		public static int CodepageToCharset(int codepage)
		{
			return cp2cs[codepage];
		}
		public static int CharsetToCodepage(int charset)
		{
			return cs2cp[charset];
		}
	}
}
