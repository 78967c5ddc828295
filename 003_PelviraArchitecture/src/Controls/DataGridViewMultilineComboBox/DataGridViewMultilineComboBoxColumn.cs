/*
 * Defines the grid column that produces DataGridViewMultilineComboBoxCell cells and holds their
 * list binding and drop-down settings. The CellTemplate getter pushes the column's ListDataSource
 * and member names onto the template each time it is read, so cells cloned from it carry the
 * current binding. The cell reads DropDownStyle when its editing control starts. Designer
 * attributes describe defaults and field pickers, and the constructor assigns the same defaults at
 * run time.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Pelvira.Architecture.Controls.DataGridViewMultilineComboBox
{
    public class DataGridViewMultilineComboBoxColumn : DataGridViewColumn
    {

        public override DataGridViewCell CellTemplate
        {
            get
            {
                // The binding is copied onto the template on every read, so changes to the
                // column's list properties reach cells created afterwards.
                var cell = base.CellTemplate as DataGridViewMultilineComboBoxCell;
                cell.ListDataSource = this.ListDataSource;
                cell.ListItemDisplayMember = this.ListItemDisplayMember;
                cell.ListItemValueMember = this.ListItemValueMember;
                return cell;
            }
            set
            {
                // A null template is accepted. Any other value is tested with IsAssignableFrom
                // against the multiline combo cell type, and InvalidCastException is thrown when
                // that test fails.
                var viewType = value?.GetType();
                var myType = typeof(DataGridViewMultilineComboBoxCell);
                if (value != null && !viewType.IsAssignableFrom(myType))
                    throw new InvalidCastException(
                        "Must be a " + myType);
                base.CellTemplate = value;
            }
        }

        [
        DefaultValue(-1),
        Category("Layout")
        ]
        public int DropDownListHeight { get; set; }

        [
        DefaultValue(300),
        Category("Layout")
        ]
        public int DropDownListMaximumHeight { get; set; }

        [
        DefaultValue(50),
        Category("Layout")
        ]
        public int DropDownListMinimumWidth { get; set; }

        [
        DefaultValue(ComboBoxStyle.DropDownList),
        Category("Appearance")
        ]
        public ComboBoxStyle DropDownStyle { get; set; }

        [
        AttributeProvider(typeof(IListSource)),
        DefaultValue(null),
        RefreshProperties(RefreshProperties.Repaint)
        ]
        public object ListDataSource { get; set; }

        /// <summary>
        /// The Editor and TypeConverter attributes make the designer offer a field picker for the
        /// member name.
        /// </summary>
        [
        Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor)),
        TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
        ,
        DefaultValue(null)
        ]
        public string ListItemDisplayMember { get; set; }

        [
        Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor)),
        TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
        ,
        DefaultValue(null)
        ]
        public string ListItemValueMember { get; set; }

        public DataGridViewMultilineComboBoxColumn() : base(new DataGridViewMultilineComboBoxCell())
        {
            // DefaultValue attributes only inform the designer, so these assignments set the real
            // starting values to match them.
            this.DropDownListHeight = -1;
            this.DropDownListMaximumHeight = 300;
            this.DropDownListMinimumWidth = 50;
            this.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public override object Clone()
        {
            // The custom layout, style and binding properties are copied onto the clone
            // explicitly; the list source is shared by reference.
            var column = base.Clone() as DataGridViewMultilineComboBoxColumn;
            column.DropDownListHeight = this.DropDownListHeight;
            column.DropDownListMaximumHeight = this.DropDownListMaximumHeight;
            column.DropDownListMinimumWidth = this.DropDownListMinimumWidth;
            column.DropDownStyle = this.DropDownStyle;
            column.ListDataSource = this.ListDataSource;
            column.ListItemDisplayMember = this.ListItemDisplayMember;
            column.ListItemValueMember = this.ListItemValueMember;
            return column;
        }
    }
}
