using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Renlelia.GUI.Controls.McsPropertyGrid.Base;

namespace Pelvira.Controls.McsPropertyGrid.Base {
	// The grid's settings and events that its owners (the network editors of 002, the forms of
	// 012) use: the clicks on a property, the change of a value for all the objects shown, and the
	// property selected.
	public partial class McsPropertyGrid {
		private McsVirtualControlsGridRow _selectedRow;
		private List<Type> _notNestedPropertiesTypes = new List<Type>();

		/// <summary>The images of the rows (a row's image shows the state of its property).</summary>
		public ImageList ImageList { get; set; }

		/// <summary>How long (ms) the grid waits after a key in a text editor before the value is taken.</summary>
		public int TimerIntervalOnTextChanged { get; set; }

		/// <summary>Whether the editor of a Boolean shows its value as text beside the check box.</summary>
		public bool ShowTextInBoolEditor { get; set; }

		/// <summary>The types whose values are edited as text, not opened into the rows of their own properties.</summary>
		public List<Type> NotNestedPropertiesTypes {
			get { return _notNestedPropertiesTypes; }
			set { _notNestedPropertiesTypes = value ?? new List<Type>(); }
		}

		/// <summary>A click on the row of a property (the mouse pressed over it).</summary>
		public event PropertyMouseClickEventHandler PropertyMouseClick;

		/// <summary>The mouse released over the grid, with the property selected.</summary>
		public event PropertyMouseUpEventHandler PropertyMouseUp;

		/// <summary>A click on the image of a row: the grid draws no row images, so it is not raised.</summary>
		public event RowImageClickEventHandler RowImageClick;

		/// <summary>A value changed for every object shown.</summary>
		public event PropertiesValueChangedEventHandler PropertiesValueChanged;

		/// <summary>The property of the row selected last, or null.</summary>
		public PropertyDescriptor GetSelectedProperty() {
			return _selectedRow == null ? null : _selectedRow.PropertyDescriptor;
		}

		private void OnPropertyMouseClick(McsVirtualControlsGridRow row, MouseEventArgs e) {
			_selectedRow = row;
			if (PropertyMouseClick != null)
				PropertyMouseClick(new PropertyMouseClickEventArgs(SelectedObject, row.PropertyDescriptor, e));
		}

		private void OnPropertyMouseUp(MouseEventArgs e) {
			if (PropertyMouseUp != null && _selectedRow != null)
				PropertyMouseUp(new PropertyMouseUpEventArgs(SelectedObject, _selectedRow.PropertyDescriptor, e));
		}

		private void OnPropertiesValueChanged(McsVirtualControlsGridRow row, object oldValue) {
			if (PropertiesValueChanged == null)
				return;
			object[] owners = row.GetPropertyOwners();
			object[] oldValues = new object[owners.Length];
			for (int i = 0; i < oldValues.Length; i++)
				oldValues[i] = oldValue;
			PropertiesValueChanged(this, new PropertiesValueChangedEventArgs(owners, row, oldValues));
		}
	}
}
