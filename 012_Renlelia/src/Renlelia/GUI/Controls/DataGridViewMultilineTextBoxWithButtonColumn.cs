/*
 * Defines a DataGridView column whose cells are DataGridViewMultilineTextBoxWithButtonCell. The
 * column keeps its own copies of combo-style settings (data source, display and value members,
 * drop-down style and a dirty flag) so the designer's property grid can edit them. Clone copies
 * these settings by hand. Each read of CellTemplate writes the drop-down style, data source,
 * display member and value member onto the template cell before returning it.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Renlelia.GUI.Controls
{
    [Serializable()]
    public class DataGridViewMultilineTextBoxWithButtonColumn : DataGridViewColumn
    {
        public DataGridViewMultilineTextBoxWithButtonColumn()
            : base(new DataGridViewMultilineTextBoxWithButtonCell()) {
            // Sets the same value the backing field already starts with, so a new column begins
            // with DropDown.
            this.DropDownStyle = ComboBoxStyle.DropDown;
        }

        /// <summary>
        /// base.Clone copies only the state the base column knows about, so the facade fields kept
        /// here are copied one by one; without this a cloned column would lose its data source and
        /// member settings.
        /// </summary>
        public override Object Clone() {
            DataGridViewMultilineTextBoxWithButtonColumn obj = base.Clone() as DataGridViewMultilineTextBoxWithButtonColumn;
            obj.DropDownStyle = this.DropDownStyle;
            obj.DataSource = this.DataSource;
            obj.DisplayMember = this.DisplayMember;
            obj.ValueMember = this.ValueMember;
            obj.SetDirtyOnNewValue = this.SetDirtyOnNewValue;
            return obj;
        }


        #region PropertyGrid facades for DGV CellTemplate combo box properties
        /// <summary>
        /// Holds the data source on the column until the next read of CellTemplate copies it onto
        /// the template cell.
        /// </summary>
        protected System.Object m_DataSource = null;
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.Repaint)]
        [System.ComponentModel.AttributeProvider(typeof(System.ComponentModel.IListSource))]
        public Object DataSource {
            get { return m_DataSource; }
            set { m_DataSource = value; }
        }

        /// <summary>
        /// Name of the display member, pushed to the template cell along with the data source.
        /// </summary>
        protected System.String m_DisplayMember = null;
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public System.String DisplayMember {
            get { return m_DisplayMember; }
            set { m_DisplayMember = value; }
        }

        /// <summary>
        /// Name of the value member, pushed to the template cell along with the data source.
        /// </summary>
        protected System.String m_ValueMember = null;
        [System.ComponentModel.TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        public System.String ValueMember {
            get { return m_ValueMember; }
            set { m_ValueMember = value; }
        }
        #endregion

        #region PropertyGrid facades for DGV CellTemplate properties
        /// <summary>
        /// Backing field for DropDownStyle; the constructor sets it to this same default again.
        /// </summary>
        protected System.Windows.Forms.ComboBoxStyle m_DropDownStyle = ComboBoxStyle.DropDown;
        [System.ComponentModel.DefaultValue(ComboBoxStyle.DropDown)]
        [System.ComponentModel.Category("Appearance")]
        public ComboBoxStyle DropDownStyle {
            get { return m_DropDownStyle; }
            set { m_DropDownStyle = value; }
        }

        /// <summary>
        /// Backs SetDirtyOnNewValue and starts true; Clone copies it, but the CellTemplate getter
        /// does not write it to the cell.
        /// </summary>
        protected Boolean m_SetDirtyOnInit = true;
        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.DefaultValue(true)]
        public Boolean SetDirtyOnNewValue {
            set { m_SetDirtyOnInit = value; }
            get { return m_SetDirtyOnInit; }
        }
        #endregion

        /// <summary>
        /// Copies the current facade values onto the template before returning it. Whatever reads
        /// the template, including the grid when it builds new cells from it, therefore sees the
        /// latest settings rather than the values held when the template was set.
        /// </summary>
        public override DataGridViewCell CellTemplate {
            get {
                DataGridViewMultilineTextBoxWithButtonCell cell = base.CellTemplate as
                    DataGridViewMultilineTextBoxWithButtonCell;
                cell.DropDownStyle = DropDownStyle;
                cell.DataSource = DataSource;
                cell.DisplayMember = DisplayMember;
                cell.ValueMember = ValueMember;
                return base.CellTemplate;
            }
            set {
                // Rejects any template that is not this cell type or a subclass of it; null is
                // allowed.
                if (value != null &&
                    !typeof(DataGridViewMultilineTextBoxWithButtonCell).IsAssignableFrom(value.GetType())) {
                    throw new InvalidCastException("Must be a DataGridViewMultilineTextBoxWithButtonCell");
                }
                base.CellTemplate = value;
            }
        }
    }
}
