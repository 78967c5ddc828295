/*
 * Supplies an IFC file name by showing a Windows Forms open or save dialog. The dialog is created
 * on the first Provide call and reused until Dispose, so the last chosen file name stays preset
 * for the next call. Provide returns null whenever the user does not confirm with OK.
 */
using System;
using System.Windows.Forms;

namespace Pelvira.Ifc.IfcViewer.Tools
{
    /// <summary>
    /// gets IFC model's filename by using a dialog.
    /// </summary>
    public class IfcFileNameDialogProvider : IFilenameProvider, IDisposable
    {
        private readonly string _defaultFileName;
        private readonly string _dialogTitle;
        private readonly bool _isSaveDialog;

        private FileDialog _fileDialog;

        public IfcFileNameDialogProvider(string defaultFileName, string dialogTitle, bool isSaveDialog)
        {
            _defaultFileName = defaultFileName;
            _dialogTitle = dialogTitle;
            _isSaveDialog = isSaveDialog;
        }

        /// <summary>
        /// Each call shows the dialog modally. Any result other than OK, such as Cancel, yields
        /// null.
        /// </summary>
        public string Provide()
        {
            if (_fileDialog == null)
            {
                _fileDialog = CreateDialog();
            }

            if (_fileDialog.ShowDialog() != DialogResult.OK)
            {
                return null;
            }
            return _fileDialog.FileName;
        }

        /// <summary>
        /// Releases the dialog; a later Provide call builds a new one.
        /// </summary>
        public void Dispose()
        {
            if (_fileDialog != null)
            {
                _fileDialog.Dispose();
                _fileDialog = null;
            }
        }

        /// <summary>
        /// The filter is built from description and pattern pairs. An open dialog gets a fourth
        /// entry, so its filter reads "ifc|*.ifc|ifcXML|*.ifcXML|ifcZIP|*.ifcZIP|Supported file
        /// formats|*.ifc;*.ifcXML;*.ifcZIP". A save dialog offers only the three single-format
        /// entries.
        /// </summary>
        private FileDialog CreateDialog()
        {
            FileDialog dialog;

            if (_isSaveDialog)
            {
                dialog = new SaveFileDialog();
            }
            else
            {
                dialog = new OpenFileDialog();
            }

            dialog.Title = _dialogTitle;
            dialog.FileName = _defaultFileName;

            string defaultIfcFormat;

            string filter = string.Format("ifc|{0}|ifcXML|{1}|ifcZIP|{2}",
                ConvertToFileFilter(IfcFormats.Ifc),
                ConvertToFileFilter(IfcFormats.IfcXml),
                ConvertToFileFilter(IfcFormats.IfcZip));

            // A save dialog defaults to the plain ifc pattern; an open dialog defaults to the
            // combined pattern.
            if (_isSaveDialog)
            {
                defaultIfcFormat = ConvertToFileFilter(IfcFormats.Ifc);
            }
            else
            {
                defaultIfcFormat = ConvertToFileFilter(IfcFormats.All);
                filter += string.Format("|{0}|{1}",
                    "Supported file formats",
                    ConvertToFileFilter(IfcFormats.All));
            }

            dialog.DefaultExt = defaultIfcFormat;
            dialog.Filter = filter;

            return dialog;
        }

        /// <summary>
        /// Maps a format to its dialog pattern, for example IfcFormats.Ifc gives "*.ifc". None and
        /// any unlisted value give an empty string.
        /// </summary>
        internal static string ConvertToFileFilter(IfcFormats ifcFormat)
        {
            switch (ifcFormat)
            {
                case IfcFormats.None:
                    return string.Empty;
                case IfcFormats.Ifc:
                    return "*.ifc";
                case IfcFormats.IfcXml:
                    return "*.ifcXML";
                case IfcFormats.IfcZip:
                    return "*.ifcZIP";
                case IfcFormats.All:
                    // The patterns are joined with semicolons, so one filter entry matches all
                    // three extensions.
                    return "*.ifc;*.ifcXML;*.ifcZIP";
                default:
                    return string.Empty;
            }
        }
    }
}
