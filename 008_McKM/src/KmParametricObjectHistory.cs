/*
 * Keeps a most-recent-first list of recent parametric object picks in the project node's object
 * properties, stored under the key "items". Each entry joins the section type, element ID,
 * parameter code and material with an underscore, and SplitString cuts an entry back into its
 * pieces. AddItemToHistory reads the stored list through GetHistoryItems, moves the new entry to
 * the front, trims the list to 15 entries and writes it back. Errors in any step are swallowed, so
 * a failed add leaves the stored list as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.Symbols;
using Pelvira.Objects;
using Pelvira.Projects;

namespace McKM
{
	public class KmParametricObjectHistory
	{
		public KmParametricObjectHistory(McPrjNode prjNode)
		{
			m_PrjNode = prjNode;
		}

		protected McPrjNode m_PrjNode;

		#region Data Members

		private static string PROP_ITEMS = "items";
        private static int MAX_HISTORY_ITEMS_COUNT = 15;
        private static string DELIMETER = "_";

		#endregion

		public void AddItemToHistory(KmObject.KmCompositeSectionType st, string strElementID,
			string strParamCode, string strMaterial)
		{
			// If any of the three strings is null, nothing is recorded.
			if (strElementID == null || 
				strParamCode == null || 
				strMaterial == null)
				return;

			try
			{
				// Example: element "12", code "A", material "M" and a type whose name is T give
				// "T_12_A_M". A part that itself contains an underscore splits into extra pieces
				// later.
				var sItem = ConcatStrings(new string[] 
                {
                    st.ToString(),          // type
                    strElementID,           // id
                    strParamCode,           // param code
                    strMaterial             // material
                });

				if (sItem == null || Util.IsEmpty(sItem))
					return;

				List<string> lsItems = new List<string>();
				lsItems.Add(sItem);

				List<string> lsExistHistory = GetHistoryItems();

				// Remove drops the first equal entry, so picking an item again moves it to the
				// front instead of adding a second copy.
				lsExistHistory.Remove(sItem);
				lsItems.AddRange(lsExistHistory);

				// With 16 entries, RemoveRange(15, 1) keeps the newest 15 and drops the oldest.
				if (lsItems.Count > MAX_HISTORY_ITEMS_COUNT) 
					lsItems.RemoveRange(MAX_HISTORY_ITEMS_COUNT, (lsItems.Count - MAX_HISTORY_ITEMS_COUNT));

				// Without a project node the history is built but never stored.
				if (m_PrjNode != null)
					m_PrjNode.ObjectProperties[PROP_ITEMS] = lsItems;
			}
			catch { }
		}

		public List<string> GetHistoryItems()
		{
			List<string> lsItems = new List<string>();

			try
			{
				if (m_PrjNode != null)
				{
					// A copy of the stored list is returned, so callers can change it freely; a
					// missing value or one of another type gives an empty list.
					List<string> ls = m_PrjNode.ObjectProperties[PROP_ITEMS] as List<string>;
					if (ls != null)
						lsItems.AddRange(ls);
				}
			}
			catch { }

			return lsItems;
		}

		public static string ConcatStrings(string[] arr)
		{
			try
			{
				// bFirst puts the delimiter only between elements: {"a","b"} becomes "a_b", and an
				// empty array gives an empty string.
				Boolean bFirst = true;
				StringBuilder sb = new StringBuilder();

				foreach (string s in arr)
				{
					if (!bFirst)
						sb.Append(DELIMETER);
					else
						bFirst = false;

					sb.Append(s);
				}

				return sb.ToString();
			}
			catch { }

			return null;
		}

		public static string[] SplitString(string strToSplit)
		{
			if (!String.IsNullOrEmpty(strToSplit))
			{
				try
				{
					// StringSplitOptions.None keeps empty pieces, so "a__b" gives "a", "" and "b",
					// and positions stay aligned with the joined fields.
					return strToSplit.Split(new string[] { DELIMETER }, StringSplitOptions.None);
				}
				catch { }
			}

			return new string[] { };
		}
	}
}
