/*
 * Command that opens the IFC import settings dialog. It is always enabled and builds a new dialog
 * each time it runs.
 */
using Pelvira.Architecture;
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.AplicationServices;
using DalmeDex.IfcWpf.ISD;
using System.Windows.Forms;
using System.Windows.Interop;

namespace Pelvira.Ifc.IfcViewer.ViewModels
{
    /// <summary>
    /// Комманда для вызова диалога настроек
    /// </summary>
    internal class IfcImportSettingsCommand : ImageCachingCommandBase
    {
        #region Private Fields

        private readonly IIfcViewerApp _app;
        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Создаёт новый экземпляр класса <see cref="IfcImportSettingsCommand"/>
        /// </summary>
        /// <param name="app">Корневой объект приложения</param>
        public IfcImportSettingsCommand(IIfcViewerApp app) : base(BaseResources.ImportSettings, McContext.Images.IMG_FORMAT)
        {
            _app = app;
        }

        #endregion Constructors

        #region Public Methods

        public override bool CanExecute(object parameter)
        {
            // Returns true whatever the parameter or application state.
            return true;
        }

        public override void Execute(object parameter)
        {
            // A new dialog is created on every run and shown with McContext.MainWindowHandle
            // passed to ShowDialog.
            IfcImportSettingsDialog dialog = new IfcImportSettingsDialog();
            dialog.ShowDialog(McContext.MainWindowHandle);
        }

        #endregion Public Methods
    }
}
