/*
 * Orders position combobox items by part position, placing the new-position mark after the others.
 * The remaining positions are compared alphanumerically, and objects that are not items count as
 * empty strings.
 */
using System.Collections;
using System.Collections.Generic;

namespace McKM.UI.ViewModels
{
	public class KmPositionComparer : System.Collections.IComparer
	{
		public virtual int Compare(object x, object y)
		{
			// определим Положения
			string sPosition1 = string.Empty;
			string sPosition2 = string.Empty;

			if (x is PositionComboboxItemViewModel)
				sPosition1 = (x as PositionComboboxItemViewModel)!.PartPosition;

			if (y is PositionComboboxItemViewModel)
				sPosition2 = (y as PositionComboboxItemViewModel)!.PartPosition;

            // если объект с новой позицией, то он всегда в конце
            if (!string.IsNullOrEmpty(sPosition1) && !string.IsNullOrEmpty(sPosition2))
			{
				// If x holds the mark and y holds "A1", 1 is returned and x sorts after y. When
				// either position is empty, the mark is compared alphanumerically instead.
				if (string.Compare(sPosition1, McKM.Resources.Strings.NewMark) == 0)
					return 1;

                if (string.Compare(sPosition2, McKM.Resources.Strings.NewMark) == 0)
                    return -1;
            }
			
	
			return AlphanumComparatorFast.Compare(sPosition1, sPosition2);
		}
	}

}
