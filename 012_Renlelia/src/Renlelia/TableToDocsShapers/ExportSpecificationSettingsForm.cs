/*
 * Edits the settings of an export specification. setUpFormData_Word fills the grid and boxes,
 * setAttenctionLabelText sets the notice and whether saving is allowed, and the Save button asks
 * for a file and passes every field to XMLExportSpecificationReader.Create. The folder given to
 * setUpFormData_Word is only the save dialog's starting directory, so that call must come before
 * Save for the dialog to open there.
 */
using System;
using System.Windows.Forms;

namespace Renlelia.TableToDocsShapers
{
    /// <summary>
    /// The settings of the export specification of construction reports: the Word template, the
    /// documents by their ids, the names of the table's columns and the auto-saving; Save writes
    /// them as a specification file in the specification's folder.
    /// </summary>
    public class ExportSpecificationSettingsForm : Form
    {
        readonly Label attention = new Label { Dock = DockStyle.Top, AutoSize = true };
        readonly TextBox template = new TextBox { Dock = DockStyle.Top };
        readonly DataGridView elements = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = true };
        readonly TextBox itemColumn = new TextBox { Dock = DockStyle.Top };
        readonly TextBox partidaColumn = new TextBox { Dock = DockStyle.Top };
        readonly TextBox idColumn = new TextBox { Dock = DockStyle.Top };
        readonly TextBox unColumn = new TextBox { Dock = DockStyle.Top };
        readonly CheckBox autoSave = new CheckBox { Dock = DockStyle.Top, Text = "Auto save" };
        readonly TextBox autoSaveLocation = new TextBox { Dock = DockStyle.Top };
        readonly Button save = new Button { Dock = DockStyle.Bottom, Text = "Save" };
        string specificationFolder;

        public ExportSpecificationSettingsForm()
        {
            Text = "Export specification";
            elements.Columns.Add("location", "Document");
            elements.Columns.Add("id", "Id");
            Controls.Add(elements);
            // WinForms docks controls from the end of the collection backwards, so these
            // top-docked boxes appear in reverse of this list, with the notice uppermost. The grid
            // was added first, so it docks last and fills the space left between them and the Save
            // button.
            foreach (Control control in new Control[] { autoSaveLocation, autoSave, unColumn, idColumn, partidaColumn, itemColumn, template, attention })
                Controls.Add(control);
            Controls.Add(save);
            save.Click += (sender, e) => Save();
        }

        /// <summary>Shows the specification to edit (its documents for a Word report).</summary>
        public void setUpFormData_Word(string[] elementsLocations, string[] elementsIds, string templateLocation,
            string itemColumnName, string partidaColumnName, string idColumnName, string unColumnName,
            bool isAutoSave, string autoSaveDir, string specificationFolder)
        {
            // Both arrays must be non-null. A location without a matching id gets an empty id, and
            // ids beyond the locations are dropped. Rows are appended to any already in the grid.
            for (int i = 0; i < elementsLocations.Length; i++)
                elements.Rows.Add(elementsLocations[i], i < elementsIds.Length ? elementsIds[i] : "");
            template.Text = templateLocation;
            itemColumn.Text = itemColumnName;
            partidaColumn.Text = partidaColumnName;
            idColumn.Text = idColumnName;
            unColumn.Text = unColumnName;
            autoSave.Checked = isAutoSave;
            autoSaveLocation.Text = autoSaveDir;
            this.specificationFolder = specificationFolder;
        }

        /// <summary>Tells the user why the settings are shown; saving is offered only when enabled.</summary>
        public void setAttenctionLabelText(string text, bool isSaveEnabled)
        {
            attention.Text = text;
            save.Enabled = isSaveEnabled;
        }

        private void Save()
        {
            using (SaveFileDialog dialog = new SaveFileDialog { InitialDirectory = specificationFolder, Filter = "XML files (*.xml)|*.xml" })
            {
                // A cancelled dialog writes nothing.
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                var locations = new System.Collections.Generic.List<string>();
                var ids = new System.Collections.Generic.List<string>();
                foreach (DataGridViewRow row in elements.Rows)
                {
                    // The blank row that AllowUserToAddRows keeps at the end is skipped, so it
                    // never becomes an empty document.
                    if (row.IsNewRow)
                        continue;
                    // Convert.ToString turns an empty cell into an empty string, so both lists
                    // grow together and location i stays paired with id i.
                    locations.Add(Convert.ToString(row.Cells[0].Value));
                    ids.Add(Convert.ToString(row.Cells[1].Value));
                }
                // The file goes wherever the user chose, which need not be the specification's
                // folder.
                new XMLExportSpecificationReader().Create(dialog.FileName, template.Text, locations.ToArray(), ids.ToArray(),
                    itemColumn.Text, partidaColumn.Text, idColumn.Text, unColumn.Text, autoSave.Checked, autoSaveLocation.Text);
            }
        }
    }
}
