/*
 * Defines a DataGridView column type whose cells are DataGridViewMultilineTextBoxWithButtonCell.
 * It stores list-binding settings (data source, display and value members, drop-down style) and a
 * dirty flag, and gives the first three the designer's data-source and member pickers. Each time
 * CellTemplate is read, the column copies its data source, members and drop-down style onto the
 * template cell before returning it. SetDirtyOnNewValue stays on the column only. Clone copies all
 * five settings, so copies of the column keep the same binding and behaviour.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace Pelvira.Controls
{
    [System.Serializable()]
    public class DataGridViewMultilineTextBoxWithButtonColumn : DataGridViewColumn
    {
        /// <summary>
        /// Each field below backs one public property. They are plain stores; nothing reaches the
        /// cells until CellTemplate is read.
        /// </summary>
        protected object m_DataSource;
        protected string m_DisplayMember;
        protected string m_ValueMember;
        protected ComboBoxStyle m_DropDownStyle;
        /// <summary>
        /// Backs SetDirtyOnNewValue. It starts true to match that property's DefaultValue(true).
        /// </summary>
        protected bool m_SetDirtyOnInit = true;

        public DataGridViewMultilineTextBoxWithButtonColumn() :
            base(new DataGridViewMultilineTextBoxWithButtonCell())
        {
            // The field's own default is ComboBoxStyle.Simple (enum value 0), so DropDown is set
            // here to match the DefaultValue attribute on the property.
            this.DropDownStyle = ComboBoxStyle.DropDown;
        }

        public override object Clone()
        {
            // base.Clone copies the standard column state and the cell template. The added
            // settings below are not part of it and must be copied by hand, or a cloned column
            // would lose its binding.
            DataGridViewMultilineTextBoxWithButtonColumn c = base.Clone() as DataGridViewMultilineTextBoxWithButtonColumn;
            c.DropDownStyle = this.DropDownStyle;
            c.DataSource = this.DataSource;
            c.DisplayMember = this.DisplayMember;
            c.ValueMember = this.ValueMember;
            c.SetDirtyOnNewValue = this.SetDirtyOnNewValue;
            return c;
        }

        /// <summary>
        /// AttributeProvider(IListSource) makes the property grid offer the usual data-source
        /// picker for this plain object property.
        /// </summary>
        [DefaultValue("")]
        [AttributeProvider(typeof(IListSource))]
        [RefreshProperties(RefreshProperties.Repaint)]
        public object DataSource
        {
            get
            {
                return this.m_DataSource;
            }
            set
            {
                this.m_DataSource = value;
            }
        }
        /// <summary>
        /// The DataMemberFieldConverter and DataMemberFieldEditor let the designer list the fields
        /// of DataSource to choose from. The same pair is used on ValueMember.
        /// </summary>
        [DefaultValue("")]
        [TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        public string DisplayMember
        {
            get
            {
                return m_DisplayMember;
            }
            set
            {
                m_DisplayMember = value;
            }
        }


        [DefaultValue("")]
        [TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        public string ValueMember
        {
            get
            {
                return m_ValueMember;
            }
            set
            {
                m_ValueMember = value;
            }
        }

        /// <summary>
        /// Stored and copied to the template cell on every CellTemplate read. This column itself
        /// does not act on it.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(ComboBoxStyle.DropDown)]
        public ComboBoxStyle DropDownStyle
        {
            get
            {
                return m_DropDownStyle;
            }
            set
            {
                m_DropDownStyle = value;
            }
        }

        /// <summary>
        /// The value lives in m_SetDirtyOnInit and is copied by Clone. CellTemplate does not pass
        /// it to the cell.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool SetDirtyOnNewValue
        {
            get
            {
                return m_SetDirtyOnInit;
            }
            set
            {
                m_SetDirtyOnInit = value;
            }
        }

        public override DataGridViewCell CellTemplate
        {
            get
            {
                // The template is refreshed with the column's current settings on every read.
                // Cells created from it therefore get the latest data source, members and style,
                // even if those were changed after the template was set.
                DataGridViewMultilineTextBoxWithButtonCell c = base.CellTemplate as DataGridViewMultilineTextBoxWithButtonCell;
                c.DropDownStyle = this.DropDownStyle;
                c.DataSource = this.DataSource;
                c.DisplayMember = this.DisplayMember;
                c.ValueMember = this.ValueMember;
                return base.CellTemplate;
            }
            set
            {
                // Null is allowed; any other template must be the cell type or a subclass of it,
                // or an InvalidCastException is thrown.
                if (value != null                    
                    && !typeof(DataGridViewMultilineTextBoxWithButtonCell).IsAssignableFrom(value.GetType()))
                {
                    throw new System.InvalidCastException("Must be a DataGridViewMultilineTextBoxWithButtonCell");
                }
                base.CellTemplate = value;
            }
        }
    }
}
