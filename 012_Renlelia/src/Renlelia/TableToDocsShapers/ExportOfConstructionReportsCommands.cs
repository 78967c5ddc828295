/*
 * Builds a Word report from a table the user picks in the drawing, using an export specification
 * whose path comes from a document parameter. The "expbuildspec" command reads the specification,
 * finds the Uid, Item, Partida and unit columns by their header names, and writes one header and
 * one pasted source document per table row. The "setexpbuildspec" command opens the settings form
 * instead. If the specification cannot be read, both commands try to create one and then open the
 * settings form with a warning. Relative document paths are resolved against the specification
 * file's folder.
 */
using System;
using System.Windows.Forms;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Pelvira.Geometry;
using Pelvira.Symbols.Tables;

namespace Renlelia.TableToDocsShapers
{
    class ExportOfConstructionReportsCommands
    {

        /// <summary>
        /// index of column with Uids 
        /// </summary>
        static int UIDTEXTREF_COLUMN_INDEX = 0;
        /// <summary>
        /// index of column with report's document Item №
        /// </summary>
        static int ITEM_COLUMN_INDEX;
        /// <summary>
        /// index of column with report's document Partida №
        /// </summary>
        static int PARTIDA_COLUMN_INDEX;
        /// <summary>
        /// index of column with masure units
        /// </summary>
        static int UN_COLUMN_INDEX;

        /// <summary>
        /// Compares the first-row cell of each column with the header name from the specification,
        /// and the first match wins. If no column matches, the field keeps its previous value,
        /// which is 0 before any run.
        /// </summary>
        private void InitializedColumnIndexes(McTable outObj, IExportSpecificationReader xmlReader)
        {

            for (int i = 0; i < outObj.Columns.Count; i++)
                if (outObj.Columns[i].Cells[0].Value == xmlReader.GetIdColumnName())
                {
                    UIDTEXTREF_COLUMN_INDEX = i;
                    break;
                }
            for (int i = 0; i < outObj.Columns.Count; i++)
                if (outObj.Columns[i].Cells[0].Value == xmlReader.GetItemColumnName())
                {
                    ITEM_COLUMN_INDEX = i;
                    break;
                }
            for (int i = 0; i < outObj.Columns.Count; i++)
                if (outObj.Columns[i].Cells[0].Value == xmlReader.GetPartidaColumnName())
                {
                    PARTIDA_COLUMN_INDEX = i;
                    break;
                }

            for (int i = 0; i < outObj.Columns.Count; i++)
                if (outObj.Columns[i].Cells[0].Value == xmlReader.GetUnColumnName())
                {
                    UN_COLUMN_INDEX = i;
                    break;
                }
        }

        /// <summary>
        /// Opens the settings form filled from the specification, with a warning text and a flag
        /// for whether its save button is enabled.
        /// </summary>
        private void OptionsExecute(IExportSpecificationReader xmlReader, String Message, Boolean isSaveBtnEnabled)
        {
            ExportSpecificationSettingsForm settingsForm = new ExportSpecificationSettingsForm();
            settingsForm.ShowInTaskbar = false;
            String specificationName = GetExportSpecificationNameFromParameters();
            // Cuts the path down to its folder, so "C:\specs\export.xml" becomes "C:\specs"; a
            // path with no backslash is passed as it is.
            int lastIndexOfSlash = specificationName.LastIndexOf('\\');
            if (lastIndexOfSlash > -1)
                specificationName = specificationName.Remove(lastIndexOfSlash);

            settingsForm.setUpFormData_Word(
                xmlReader.GetAllElementsLocations(),
                xmlReader.GetAllElementsIds(),
                xmlReader.GetTemplateLocation(),
                xmlReader.GetItemColumnName(),
                xmlReader.GetPartidaColumnName(),
                xmlReader.GetIdColumnName(),
                xmlReader.GetUnColumnName(),
                xmlReader.isAutoSave(),
                xmlReader.GetAutoSaveLocation(),
                specificationName
                );
            settingsForm.setAttenctionLabelText(Message, isSaveBtnEnabled);

            // Blocks until the user closes the form.
            McContext.ShowModalDialog(settingsForm);
        }

        /// <summary>
        /// If creating the specification file fails, the form opens with the save button disabled;
        /// otherwise it opens with it enabled and a "not found" message.
        /// </summary>
        private void SpecificationExportNotReaded(IExportSpecificationReader xmlReader)
        {
            if (!xmlReader.Create(GetExportSpecificationNameFromParameters()))
            {
                OptionsExecute(xmlReader, Properties.Resources.CanNotCreateSpecFile_String, false);
                return;
            }
            OptionsExecute(xmlReader, Properties.Resources.NoSpecFileFound_String, true);

            return;
        }

        /// <summary>
        /// Builds report by rows values of selected table using file 
        /// </summary>
        private IConstructionReport BuildReportByTableFieldsValues(McTable table, IExportSpecificationReader xmlReader)
        {
            ProgressForm reportProgressForm = new ProgressForm();
            // The positions run 0 at the start, 1 once Word is up, i + 1 for data row i, and then
            // the max. With 4 rows (a header and 3 data rows) the max is 5 and the positions go 0,
            // 1, 2, 3, 4, 5.
            int progressMax = table.Rows.Count + 1;// на 1 больше, потому что первая строка не учтена при подсчете 
            reportProgressForm.SetMinMax(0,progressMax);
            reportProgressForm.Show();

            reportProgressForm.SetPosition(0, Properties.Resources.StartWord_str);

            String templateDocumentLocation = ConvertDocumentFleNameToFull(xmlReader.GetTemplateLocation());
          
            IConstructionReport wordReport;
            try
            {
                // An initialization failure hides the progress form and returns null, which the
                // caller reports as Word possibly not being installed.
                wordReport = new MSWordConstructionReport(templateDocumentLocation);
            }
            catch (ReportInitializationException )
            {
                reportProgressForm.Hide();
                return null;
            }
            reportProgressForm.SetPosition(1, Properties.Resources.ProcessingTable_str);

            InitializedColumnIndexes(table, xmlReader);

            // Row 0 holds the column headers, so the arrays hold only data rows and entry i - 1
            // belongs to table row i.
            String[] uids = new String[table.Rows.Count - 1];
            String[] filenames = new String[table.Rows.Count - 1];
            String[] items = new String[table.Rows.Count - 1];
            String[] partidas = new String[table.Rows.Count - 1];
            String[] ums = new String[table.Rows.Count - 1];

            for (int i = 1; i < table.Rows.Count; i++)
            {
                uids[i - 1] = table.Rows[i].Cells[UIDTEXTREF_COLUMN_INDEX].Value;
                // Each Uid is looked up in the specification to get its source document, and a
                // relative path is resolved to the specification's folder.
                filenames[i - 1] = ConvertDocumentFleNameToFull(xmlReader.GetElementLocation(uids[i - 1]));
                items[i - 1] = table.Rows[i].Cells[ITEM_COLUMN_INDEX].Value;
                partidas[i - 1] = table.Rows[i].Cells[PARTIDA_COLUMN_INDEX].Value;
                ums[i - 1] = table.Rows[i].Cells[UN_COLUMN_INDEX].Value;

                reportProgressForm.SetPosition(i + 1, Properties.Resources.ProcessingFile_str + " (" + uids[i - 1] + "): " + filenames[i -1]);
                // Each step is first tried with the template document, and is repeated without it
                // only when that call returns false.
                if (!wordReport.AddHeader(items[i - 1] + " " + partidas[i - 1], ums[i - 1], templateDocumentLocation))
                    wordReport.AddHeader(items[i - 1] + " " + partidas[i - 1], ums[i - 1]);
                if (!wordReport.AddParagraphFromSource(filenames[i - 1], templateDocumentLocation))
                    wordReport.AddParagraphFromSource(filenames[i - 1]);
            }
            reportProgressForm.SetPosition(progressMax, "Report is completed");
            reportProgressForm.Hide();
            return wordReport;
        }

        /// <summary>
        /// With auto-save on, the user picks a file in the auto-save folder, and the report is
        /// closed whether or not it was saved. With auto-save off, the report is shown and left
        /// open.
        /// </summary>
        private void ReportCreationSuccess(IConstructionReport wordReport, IExportSpecificationReader xmlReader)
        {
            if (xmlReader.isAutoSave())
            {
                SaveFileDialog autoSaveFileDialog = new SaveFileDialog();
                autoSaveFileDialog.Filter = "MS Word files(*.doc)|*.doc|MS Word files(*.docx)|*.docx";
                autoSaveFileDialog.InitialDirectory = xmlReader.GetAutoSaveLocation();
                if (!autoSaveFileDialog.DefaultExt.EndsWith("\\"))
                    autoSaveFileDialog.DefaultExt += "report.doc";
                else
                    autoSaveFileDialog.DefaultExt += "\\report.doc";


                if (autoSaveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    wordReport.SaveReport(autoSaveFileDialog.FileName);

                wordReport.CloseReport();
            }
            else
            {
                wordReport.Show();
            }
        }

        /// <summary>
        /// The parameter is expected to be a list of strings whose first entry is the specification
        /// path; a missing parameter, an empty list or a null first entry gives "".
        /// </summary>
        private static String GetExportSpecificationNameFromParameters()
        {
            object objParam = McParamManager.GetParam(MpcDocumentParam.ExportSpecificationName);
            String exportSpecificationName = "";
            if (objParam != null)
            {
                System.Collections.Generic.List<String> list = (System.Collections.Generic.List<String>)objParam;
                if ((list.Count > 0) && (list[0] != null))
                {
                    exportSpecificationName = list[0];
                }
            }

            return exportSpecificationName;
        }
        /// <summary>
        /// Null and empty names give "". A UNC path or one containing ":\" is returned unchanged;
        /// any other name is joined to the specification's folder.
        /// </summary>
        public static String ConvertDocumentFleNameToFull(String fileName)
        {
            if (fileName == null)
                return "";
            if (fileName == "")
                return "";
            if (fileName.StartsWith(@"\\"))
                return fileName;
            if (fileName.Contains(@":\"))
                return fileName;
            String exportSpecificationLocaiton = GetExportSpecificationNameFromParameters();
            // For example, with the specification at "C:\specs\export.xml", "tpl\a.doc" becomes
            // "C:\specs\tpl\a.doc".
            return exportSpecificationLocaiton.Remove(exportSpecificationLocaiton.LastIndexOf('\\')) + "\\" + fileName;
        }

        /// <summary>
        /// Creates report; Command "expbuildspec" 
        /// </summary>
        [CommandMethod("expbuildspec")]
        public void createReportWord()
        {
            // Stops quietly if the user picks nothing or the picked object is not a table.
            McObjectId outID = McObjectManager.SelectObject(Properties.Resources.SelectTableToExport_String);
            if (outID.IsNull)
                return;
            McTable outObj = McObjectManager.GetObject(outID).Cast<McTable>();
            if (outObj == null)
                return;

            IExportSpecificationReader xmlReader = new XMLExportSpecificationReader();
            // If the specification cannot be read, no report is built and the settings form is
            // shown in its place.
            if (!xmlReader.Read(GetExportSpecificationNameFromParameters()))
            { 
                SpecificationExportNotReaded(xmlReader);
                return;
            }

            IConstructionReport constructionReport = BuildReportByTableFieldsValues(outObj, xmlReader);
            // A null report means Word could not be started, while a report that is not
            // initialized is reported as an unknown error.
            if (constructionReport == null)
            {
                McNotificator.CreateMessage(Properties.Resources.MSWordMayBeNotInstalled_String);
                return;
            } 
            else if(!constructionReport.IsInitialized())
            {
                McNotificator.CreateMessage(Properties.Resources.UnknownErrorCreationReport_String);
                return;
            }

            ReportCreationSuccess(constructionReport, xmlReader);
         }


        /// <summary>
        /// Displays report settings; Command "setexpbuildspec"
        /// </summary>
        [CommandMethod("setexpbuildspec")]
        public void showReportExportSettings()
        {
            IExportSpecificationReader xmlReader = new XMLExportSpecificationReader();
            if (!xmlReader.Read(GetExportSpecificationNameFromParameters()))
            {
                SpecificationExportNotReaded(xmlReader);
                return;
            }
            // An empty message and an enabled save button, since the specification was read.
            OptionsExecute(xmlReader, "", true);
        }
    }
}
