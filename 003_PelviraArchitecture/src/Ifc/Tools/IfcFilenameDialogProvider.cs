/*
 * Asks the user for a save path with one SaveFileDialog that is created on first use and reused
 * until Dispose. A cancelled dialog yields null. The filter offers ifc, ifcXML and ifcZIP
 * patterns, each taken from IfcModelDialogRequester.
 */
namespace Pelvira.Architecture.Ifc.Tools
{
    using System;
    using System.Windows.Forms;
    using Pelvira.Architecture.Properties;

    internal class IfcFilenameDialogProvider : IFilenameProvider, IDisposable
    {
        private SaveFileDialog _saveFileDialog;

        public string Provide()
        {
            // Reusing the dialog keeps the previous FileName in it between calls.
            if (_saveFileDialog == null)
                _saveFileDialog = CreateDialog();
            var result = _saveFileDialog.ShowDialog();
            // Any result other than OK, including Cancel, returns null.
            if (result != DialogResult.OK)
                return null;

            return _saveFileDialog.FileName;
        }

        public void Dispose()
        {
            if (_saveFileDialog != null)
            {
                _saveFileDialog.Dispose();
                // Cleared so a later Provide builds a new dialog instead of using a disposed one.
                _saveFileDialog = null;
            }
        }

        private SaveFileDialog CreateDialog()
        {
            // The Filter string alternates descriptions and patterns, three pairs in all.
            return new SaveFileDialog()
            {
                Title = Resources.IfcExportCommand_DialogCaption,
                DefaultExt = IfcModelDialogRequester.ConvertToFileFilter(IfcFormats.Ifc),
                Filter = string.Format("ifc|{0}|ifcXML|{1}|ifcZIP|{2}",
                    IfcModelDialogRequester.ConvertToFileFilter(IfcFormats.Ifc),
                    IfcModelDialogRequester.ConvertToFileFilter(IfcFormats.IfcXml),
                    IfcModelDialogRequester.ConvertToFileFilter(IfcFormats.IfcZip))
            };
        }
    }
}
