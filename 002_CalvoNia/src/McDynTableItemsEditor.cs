/*
 * Edits the rows of a table object through a dialog when its "table" dynamic property is edited.
 * EditValue keeps only selected objects whose type is "table" and that have sub-sources, and goes
 * on only if exactly one remains. It fills the dialog with one column per usable sub-source and
 * the object's sync index. After OK it copies each sub-source's "value" list into its "ListItems"
 * list, and stores the row count and sync index back on the object. Finally it flips the edited
 * property between an empty string and a single space.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.DatabaseServices;

namespace CalvoNia
{
    public class McDynTableItemsEditor : IMcDynamicPropertyEditor
    {
        /// <summary>
        /// Cleared and refilled on each "table" edit with the matching table objects from the
        /// selection.
        /// </summary>
        private List<McLibPropertySource> m_objects = new List<McLibPropertySource>();

        public McDynTableItemsEditor()
        {
        }

        public bool EditValue(
            McDynamicProperty prop, List<McObjectId> selection, System.Windows.Forms.IWin32Window parent)
        {
            if (prop == null || selection == null)
            {
                return false;
            }

            // The final value toggle is written through this cast, so any other property
            // implementation returns false before the selection is examined.
            var propImpl = prop as McDynPropertyImpl2;

            if (propImpl == null)
            {
                return false;
            }

            if (prop.Name == "table")
            {
                m_objects.Clear();

                foreach (var id in selection)
                {
                    var objProps = id.GetObject() as McLibPropertySource;

                    if (objProps == null)
                    {
                        continue;
                    }

                    if ("table" == objProps.TypeName &&
                        objProps.SubSources != null &&
                        objProps.SubSources.Count > 0)
                    {
                        m_objects.Add(objProps);
                    }
                }

                // No matching table, or more than one, returns false without showing the dialog.
                if (1 != m_objects.Count)
                {
                    return false;
                }

                var dlg = new DynTableItemsForm();
                dlg.ColumnValues = new List<List<object>>();
                dlg.ColumnNames = new List<string>();
                dlg.ColumnTypes = new List<Type>();

                var obj = m_objects[0];

                var propInfo = obj.GetProperty("userName") as McDynPropertyImpl2;

                if (propInfo != null)
                {
                    dlg.EditedTableName = Util.ObjectToString(propInfo.Value);
                }

                // Sub-sources lacking userName, value or a value sub-list are skipped, so the
                // three column lists stay aligned with each other but not necessarily with
                // obj.SubSources.
                foreach (var subObj in obj.SubSources)
                {
                    var propInfo2 = subObj.GetProperty("userName") as McDynPropertyImpl2;
                    var propValue = subObj.GetProperty("value") as McDynPropertyImpl2;

                    if (propInfo2 == null || propValue == null || null == propValue.SubValuesList)
                    {
                        continue;
                    }

                    // The list object itself is passed, not a copy; the loop after the dialog
                    // reads these same value lists again to refill ListItems.
                    dlg.ColumnValues.Add(propValue.SubValuesList);
                    // The column type is read from the current Value; a null Value falls back to
                    // object.
                    dlg.ColumnTypes.Add(propValue.Value != null ? propValue.Value.GetType() : typeof(object));
                    dlg.ColumnNames.Add(Util.ObjectToString(propInfo2.Value));
                }

                dlg.SyncIndex = obj.TableSyncIndex;

                if (System.Windows.Forms.DialogResult.OK != dlg.ShowDialog(parent))
                {
                    return false;
                }

                // -1 marks "not counted yet": the row count comes from the first sub-source that
                // has both lists, e.g. columns of 5 values give 5. It stays -1 if no sub-source
                // qualifies.
                int rowCount = -1;

                foreach (var subObj in obj.SubSources)
                {
                    var valuesInfo = subObj.GetProperty("value") as McDynPropertyImpl2;
                    var listInfo = subObj.GetProperty("ListItems") as McDynPropertyImpl2;

                    if (valuesInfo == null || listInfo == null || null == listInfo.SubValuesList ||
                        null == valuesInfo.SubValuesList)
                    {
                        continue;
                    }

                    // ListItems is replaced wholesale by the current values, in the same order.
                    listInfo.SubValuesList.Clear();

                    foreach (var value in valuesInfo.SubValuesList)
                    {
                        listInfo.SubValuesList.Add(value);
                    }

                    if (-1 == rowCount)
                    {
                        rowCount = valuesInfo.SubValuesList.Count;
                    }
                }

                obj.TableSyncIndex = dlg.SyncIndex;
                obj.TableRowCount = rowCount;

                // Set zero changes
                var strValue = propImpl.Value as string;

                // The new value always differs from the old: empty becomes " ", and anything else,
                // including null or a non-string, becomes empty.
                if(strValue == string.Empty)
                {
                    propImpl.Value = " ";
                }
                else
                {
                    propImpl.Value = string.Empty;
                }

               return true;
            }

            return false;
        }
    }
}
