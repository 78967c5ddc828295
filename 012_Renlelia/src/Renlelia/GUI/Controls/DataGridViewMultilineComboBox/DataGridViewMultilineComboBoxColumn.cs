/*
 * A grid column whose cells are the multiline combo box cells, carrying drop-down layout settings
 * and the list binding (data source plus display and value member names) that the designer can
 * edit. Reading CellTemplate pushes the column's current list binding onto the template, so cells
 * created from it use the column's values, and Clone copies every setting to the new column.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;

namespace Renlelia.GUI.Controls.DataGridViewMultilineComboBox
{
	public class DataGridViewMultilineComboBoxColumn : DataGridViewColumn
	{



		public DataGridViewMultilineComboBoxColumn() : base(new DataGridViewMultilineComboBoxCell())
		{
			// These starting values match the DefaultValue attributes below, so the designer
			// treats them as defaults and does not write them out.
			DropDownListHeight = -1;
			DropDownListMaximumHeight = 300;
			DropDownListMinimumWidth = 50;
			DropDownStyle = ComboBoxStyle.DropDown;
		}

		/// <summary>
		/// Return a copy
		/// </summary>
		public override object Clone()
		{
			DataGridViewMultilineComboBoxColumn result = base.Clone() as DataGridViewMultilineComboBoxColumn;

			result.DropDownListHeight = this.DropDownListHeight;
			result.DropDownListMaximumHeight = this.DropDownListMaximumHeight;
			result.DropDownListMinimumWidth = this.DropDownListMinimumWidth;
			result.DropDownStyle = this.DropDownStyle;
			result.ListDataSource = this.ListDataSource;
			result.ListItemDisplayMember = this.ListItemDisplayMember;
			result.ListItemValueMember = this.ListItemValueMember;

			return result;
		}

		/// <summary>
		/// CellTemplate property for the column
		/// </summary>
		public override DataGridViewCell CellTemplate
		{
			get
			{
				// Every read copies the column's list source and member names onto the template,
				// so changes to those column properties reach cells made from the template
				// afterwards.
				DataGridViewMultilineComboBoxCell result = base.CellTemplate as DataGridViewMultilineComboBoxCell;
				result.ListDataSource = ListDataSource;
				result.ListItemDisplayMember = ListItemDisplayMember;
				result.ListItemValueMember = ListItemValueMember;
				return result;
			}
			set
			{
				// A null template is passed to the base without a type check.
				Type valueType = value == null ? null : value.GetType();
				Type cellType = typeof(DataGridViewMultilineComboBoxCell);
				if (value != null && !valueType.IsAssignableFrom(cellType))
				{
					throw new InvalidCastException("Must be a " + cellType);
				}
				base.CellTemplate = value;
			}
		}


		[DefaultValue(-1)]
		[Category("Layout")]
		public int DropDownListHeight { get; set; }

		[DefaultValue(300)]
		[Category("Layout")]
		public int DropDownListMaximumHeight { get; set; }

		[DefaultValue(50)]
		[Category("Layout")]
		public int DropDownListMinimumWidth { get; set; }

		[DefaultValue(ComboBoxStyle.DropDown)]
		[Category("Appearance")]
		public ComboBoxStyle DropDownStyle { get; set; }

		/// <summary>
		/// AttributeProvider with IListSource lets the designer offer the form's data sources for
		/// this property.
		/// </summary>
		[DefaultValue(null)]
		[AttributeProvider(typeof(IListSource))]
		[RefreshProperties(RefreshProperties.Repaint)]
		public object ListDataSource { get; set; }

		/// <summary>
		/// The converter and editor let the designer choose a member name from the chosen data
		/// source.
		/// </summary>
		[DefaultValue(null)]
		[TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
		public string ListItemDisplayMember { get; set; }

		[DefaultValue(null)]
		[TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
		public string ListItemValueMember { get; set; }

	}
}
