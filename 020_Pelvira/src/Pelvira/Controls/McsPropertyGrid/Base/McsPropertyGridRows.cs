using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Pelvira.Controls.McsPropertyGrid.Secondary;

namespace Pelvira.Controls.McsPropertyGrid.Base {
	// The row of a property chosen by the property's name, and the precision of the numbers
	// shown, as 012's room form asks for them; the properties left out of the grid and the
	// values offered for text properties, as 012's catalogue filter asks for them.
	public partial class McsPropertyGrid {
		/// <summary>The names of properties that the grid does not show (shown elsewhere); null for none.</summary>
		public HashSet<string> InvisiblePropertiesNames { get; set; }

		/// <summary>
		/// Whether numbers are read by the alternative editor of numbers (the older Renlelia
		/// layer's, which is not built): the grid's own editor reads them.
		/// </summary>
		public bool UseAlternativeGetDoubleMethod { get; set; }

		/// <summary>The values offered for a text property (the values that the elements have): the grid's text editor offers none, so none are kept.</summary>
		public void SetStandartValuesForProperty(string propertyName, ICollection values) {
		}

		private bool IsPropertyInvisible(System.ComponentModel.PropertyDescriptor property, int nestedLevel) {
			return nestedLevel == 0 && InvisiblePropertiesNames != null && InvisiblePropertiesNames.Contains(property.Name);
		}

		/// <summary>The digits after the decimal point of the numbers that the grid's owner shows.</summary>
		public int Precision { get; set; }

		/// <summary>The row selected last (by the mouse or by SetSelectedRow), or null.</summary>
		public McsVirtualControlsGridRow GetSelectedRow() {
			return _selectedRow;
		}

		/// <summary>Makes the row of the property of this name the active and selected one; false when no row shows it.</summary>
		public bool SetSelectedRow(string propertyName) {
			if (_categories == null)
				return false;
			foreach (Control control in panelProp.Controls) {
				foreach (McsVirtualControlsGrid category in _categories) {
					McsVirtualControlsGridRow row = category.GetRow(control);
					if (row == null || row.PropertyDescriptor == null || row.PropertyDescriptor.Name != propertyName)
						continue;
					_selectedRow = row;
					SetActiveRow(row.GetIndex());
					RedrawGrid(true);
					DescriptionOut(row);
					return true;
				}
			}
			return false;
		}
	}
}
