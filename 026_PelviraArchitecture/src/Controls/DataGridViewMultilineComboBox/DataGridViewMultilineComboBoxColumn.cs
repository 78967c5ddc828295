/*
 * Defines the grid column that holds the drop-down settings and list binding for
 * DataGridViewMultilineComboBoxCell. Reading CellTemplate pushes the column's current list source
 * and members into the template cell, so cells created from it carry them. The cell reads
 * DropDownStyle from its owning column each time editing begins. Clone copies every setting onto
 * the new column.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;

namespace Pelvira.Architecture.Controls.DataGridViewMultilineComboBox
{
    public class DataGridViewMultilineComboBoxColumn : DataGridViewColumn
    {
        /// <summary>
        /// This getter changes the template as a side effect of each read, keeping it in step with
        /// the column's list properties.
        /// </summary>
        public override DataGridViewCell CellTemplate
        {
            get
            {
                DataGridViewMultilineComboBoxCell cell = base.CellTemplate as DataGridViewMultilineComboBoxCell;
                cell.ListDataSource = this.ListDataSource;
                cell.ListItemDisplayMember = this.ListItemDisplayMember;
                cell.ListItemValueMember = this.ListItemValueMember;
                return cell;
            }
            set
            {
                Type inputType = value.GetType();
                Type type = typeof(DataGridViewMultilineComboBoxCell);
                if (value != null && !inputType.IsAssignableFrom(type))
                { throw new InvalidCastException("Must be a " + type); }
                base.CellTemplate = value;
            }
        }

        /// <summary>
        /// The shown cell code does not read this or the next two properties; their values are only
        /// stored and cloned.
        /// </summary>
        [Category("Layout")]
        [DefaultValue(-1)]
        public int DropDownListHeight { get; set; }

        [Category("Layout")]
        [DefaultValue(300)]
        public int DropDownListMaximumHeight { get; set; }

        [DefaultValue(50)]
        [Category("Layout")]
        public int DropDownListMinimumWidth { get; set; }

        [Category("Appearance")]
        [DefaultValue(ComboBoxStyle.DropDown)]
        public ComboBoxStyle DropDownStyle { get; set; }

        /// <summary>
        /// AttributeProvider gives this object-typed property the designer's data-source picker, as
        /// if it were typed IListSource.
        /// </summary>
        [DefaultValue(null)]
        [AttributeProvider(typeof(IListSource))]
        [RefreshProperties(RefreshProperties.Repaint)]
        public object ListDataSource { get; set; }

        /// <summary>
        /// The DataMember converter and editor are named by string and resolved only at design
        /// time. They let the designer offer member names of ListDataSource.
        /// </summary>
        [TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        [DefaultValue(null)]
        public string ListItemDisplayMember { get; set; }

        [Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        [DefaultValue(null)]
        [TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string ListItemValueMember { get; set; }

        /// <summary>
        /// DefaultValue attributes only tell the designer what not to serialize, so the real
        /// defaults must be set here to match them.
        /// </summary>
        public DataGridViewMultilineComboBoxColumn()
            : base(new DataGridViewMultilineComboBoxCell())
        {
            this.DropDownListHeight = -1;
            this.DropDownListMaximumHeight = 300;
            this.DropDownListMinimumWidth = 50;

            this.DropDownStyle = ComboBoxStyle.DropDown;
        }

        /// <summary>
        /// ListDataSource is copied as a reference, so both columns share the same list object.
        /// </summary>
        public override object Clone()
        {
            DataGridViewMultilineComboBoxColumn col = base.Clone() as DataGridViewMultilineComboBoxColumn;
            col.DropDownListHeight = this.DropDownListHeight;
            col.DropDownListMaximumHeight = this.DropDownListMaximumHeight;
            col.DropDownListMinimumWidth = this.DropDownListMinimumWidth;

            col.DropDownStyle = this.DropDownStyle;
            col.ListDataSource = this.ListDataSource;
            col.ListItemDisplayMember = this.ListItemDisplayMember;
            col.ListItemValueMember = this.ListItemValueMember;
            return col;
        }
    }
}
