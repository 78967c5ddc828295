/*
 * Turns IFC files into projects within a solution. IfcModelDialogRequester asks the user for a
 * file through a file dialog. It either reads that file into a model, scaled to millimetres and
 * relaying progress, or hands back an empty model carrying only the chosen file name. IfcImporter
 * passes a model to an import adapter and listens to the adapter's ModelImportCompleted event for
 * the length of that one call, forwarding error messages to its notifier. It then stamps the
 * source file name onto the resulting project.
 */
using System;
using System.Windows.Forms;
using LorreVan;

namespace Pelvira.Architecture.Ifc
{
    using Services;
    using Pelvira.AplicationServices;

    /// <summary>
    /// Wraps an IIfcImportAdapter. Its own role is to relay completion errors and tag the project
    /// with the file it came from.
    /// </summary>
    internal class IfcImporter : IIfcImporter
    {
        public IfcImporter()
        {
            // The notifier starts as whatever MuteNotifier.Get returns, so OnModelImportCompleted
            // has a target before a caller assigns ErrorMessageListener.
            ErrorMessageListener = MuteNotifier.Get();
        }

        public INotifier ErrorMessageListener { get; set; }

        /// <summary>
        /// Returns null without calling the adapter when any of the three arguments is null.
        /// Otherwise the result is whatever the adapter returns, possibly null.
        /// </summary>
        public ProjectNode Import(Model model, SolutionNode solution, IIfcImportAdapter ifcImportAdapter)
        {
            if (model == null)
                return null;

            if(solution == null)
                return null;

            if (ifcImportAdapter == null)
                return null;

            ProjectNode project = null;
            try
            {
                // The handler is attached only for this call, so errors raised by other imports
                // through the same adapter do not reach this importer.
                ifcImportAdapter.ModelImportCompleted += OnModelImportCompleted;
                project = ifcImportAdapter.Import(model, solution);
            }
            finally
            {
                // Detaching in finally keeps the adapter from holding on to this importer, even
                // when Import throws.
                ifcImportAdapter.ModelImportCompleted -= OnModelImportCompleted;
            }

            // The file name is written as a project property only after a non-null project comes
            // back.
            if (project != null)
                project.SetPrjProperty("FileName", model.FileName);

            return project;
        }

        private void OnModelImportCompleted(object sender, IfcOperationCompletedEventArgs e)
        {
            // Forwards the message as it arrives, so it may be null or empty if the adapter sent
            // no error text.
            ErrorMessageListener.Notify(e.ErrorMessage);
        }
    }



    /// <summary>
    /// Supplies a Model chosen through a FileDialog. The overwrite flag decides whether the chosen
    /// file is read or merely recorded as the model's file name.
    /// </summary>
    internal class IfcModelDialogRequester : IIfcModelProvider
    {
        private readonly FileDialog _fileDialog;
        private readonly string _title;
        private readonly bool _overwrite;

        public IfcModelDialogRequester(FileDialog fileDialog, string title, bool overwrite)
        {
            _fileDialog = fileDialog;
            _title = title;
            _overwrite = overwrite;
        }
        
        /// <summary>
        /// Returns null when the dialog is cancelled, when OpenIfcFile reports failure, or when any
        /// exception occurs. Exceptions are swallowed, and any partly built model is disposed
        /// first.
        /// </summary>
        public Model GetModel()
        {
            Model model = null;
            try
            {
                string filename;
                if (TryGetIfcModelFilename(out filename))
                {
                    model = new Tools.EmptyIfcModelProvider().GetModel();
                    // In overwrite mode the file is not opened; the empty model only remembers the
                    // target path, which suits a save dialog.
                    if (_overwrite)
                        model.FileName = filename;
                    else
                    {
                        // Progress from OpenIfcFile is re-raised as this requester's
                        // ProgressChanged event, through model_ProgressChanged.
                        model.ProgressChanged += model_ProgressChanged;
                        if (model.OpenIfcFile(filename))
                        {
                            var modelScaler = new LorreVan.Tools.ModelScaler();
                            // Scaling happens only after a successful open, so callers receive
                            // lengths in millimetre units.
                            modelScaler.ScaleToMmLengthUnit(model);
                        }
                        else
                        {
                            model.Dispose();
                            model = null;
                        }
                    }
                }
            }
            catch (Exception)
            {
                if (model != null)
                {
                    model.Dispose();
                    model = null;
                }
            }

            return model;
        }

        /// <summary>
        /// Configures the filter, title and owner window, then shows the dialog modally. On OK it
        /// returns true with the selected path; on any other result it returns false with a null
        /// path.
        /// </summary>
        private bool TryGetIfcModelFilename(out string filename)
        {
            if (_fileDialog is OpenFileDialog)
            {
                string allSupportedFilesFilter =
                    ConvertToFileFilter(IfcFormats.All);
                _fileDialog.DefaultExt = allSupportedFilesFilter;
                // Filter strings alternate description and pattern. For an open dialog this gives
                // four choices, the last of which matches every supported extension, for example
                // "...|*.ifc;*.ifcXML;*.ifcZIP".
                _fileDialog.Filter = string.Format(
                    "ifc|{0}|ifcXML|{1}|ifcZIP|{2}|{3}|{4}",
                    ConvertToFileFilter(IfcFormats.Ifc),
                    ConvertToFileFilter(IfcFormats.IfcXml),
                    ConvertToFileFilter(IfcFormats.IfcZip),
                    Pelvira.Architecture.Properties.Resources.FileDialog_SupportedFileFormats_FilterName,
                    allSupportedFilesFilter);
            }
            else
            {
                // A dialog that is neither an OpenFileDialog nor a SaveFileDialog keeps its
                // existing filter and only receives the title.
                if (_fileDialog is SaveFileDialog)
                {
                    _fileDialog.DefaultExt = ConvertToFileFilter(IfcFormats.Ifc);
                    _fileDialog.Filter =
                        string.Format(
                            "ifc|{0}|ifcXML|{1}|ifcZIP|{2}",
                            ConvertToFileFilter(IfcFormats.Ifc),
                            ConvertToFileFilter(IfcFormats.IfcXml),
                            ConvertToFileFilter(IfcFormats.IfcZip));
                }
            }

            _fileDialog.Title = _title;
            if (_fileDialog.ShowDialog(McContext.MainWindow()) != DialogResult.OK)
            {
                filename = null;
                return false;
            }

            filename = _fileDialog.FileName;
            return true;
        }

        /// <summary>
        /// Maps a format to a dialog wildcard pattern. IfcFormats.All joins the three single
        /// patterns with semicolons, and None or any unlisted value yields an empty string.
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
                    return "*.ifc;*.ifcXML;*.ifcZIP";
                default:
                    return string.Empty;
            }
        }

        private void model_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            OnProgressChanged(e);
        }

        public event System.EventHandler<System.ComponentModel.ProgressChangedEventArgs> ProgressChanged;

        protected virtual void OnProgressChanged(System.ComponentModel.ProgressChangedEventArgs e)
        {
            System.EventHandler<System.ComponentModel.ProgressChangedEventArgs> handler = ProgressChanged;
            if (handler != null) handler(this, e);
        }
    }

    /// <summary>
    /// Carries the error text of a finished IFC operation to ModelImportCompleted handlers.
    /// </summary>
    internal class IfcOperationCompletedEventArgs : EventArgs
    {
        public string ErrorMessage { get; set; }

        public IfcOperationCompletedEventArgs(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }
    }
}
