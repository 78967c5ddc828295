using Pelvira.Architecture.Ifc.Tools;
using Pelvira.Architecture.Materials;
using Pelvira.Architecture.Tools;
using Pelvira.Geometry;
using Pelvira.Symbols;
using LorreVan;
using System;
using Xbim.Ifc4.Interfaces;

namespace Pelvira.Architecture.Ifc
{
    /// <summary>
    /// Runs both full import and partial update through one path so the adapter's import methods
    /// are never re-entered and the IFC file name and write time are recorded the same way.
    /// </summary>
    internal class IfcImporter
    {
        readonly IfcImportAdapter _ifcImportAdapter;

        public IfcImporter(IfcImportAdapter ifcImportAdapter)
        {
            // Starts with a notifier that discards messages, so OnModelImportCompleted can always
            // call Notify without a null check.
            ErrorMessageListener = Pelvira.Architecture.Tools.MuteNotifier.Get();
            _ifcImportAdapter = ifcImportAdapter;
        }

        public Pelvira.Architecture.Tools.INotifier ErrorMessageListener { get; set; }

        public ProjectNode Import(LorreVan.Model model, SolutionNode solution)
        {
            return ImportCore(model, solution, null);
        }

        public void Update(LorreVan.Model model, ProjectNode project)
        {
            ImportCore(model, null, project);
        }

        /// <summary>
        /// Общий метод частичного(Update) и полного(Import) импорта модели. Защищает импорт-методы адаптера от повторного вызова, через LockIfcState,
        /// записывает имя Ifc-файла в проект, как и дату последней записи.
        /// </summary>
        /// <param name="model">Данные из Ifc-файла.</param>
        /// <param name="solution">Используется при полном импорте. Узел во внешнем дереве данных, в котором будет размещен проект.</param>
        /// <param name="project">Используется при частичном обновлении. Узел во внутреннем дереве данных, в котором будет производиться изменение данных.</param>
        /// <returns>Проект импортированный вместе с моделью(при полном импорте), или тот же, что был передан. В случае если проект не был передан и произошла ошибка, или данные из ifc-файла не были выделены, null.</returns>
        ProjectNode ImportCore(LorreVan.Model model, SolutionNode solution, ProjectNode project)
        {
            // Any null guard returns null before the lock flag is set or the event is subscribed,
            // so nothing needs undoing.
            if (model == null)
                return null;

            if (solution == null && project == null)
                return null;

            if (_ifcImportAdapter == null)
                return null;

            try
            {
                // Set before the adapter runs and cleared in finally, so it is reset even if
                // Import or Update throws.
                ProjectArchNodeBase.LockIfcState = true;

                // Subscribe on event when import operation is completed.
                _ifcImportAdapter.ModelImportCompleted += OnModelImportCompleted;

                // A null project selects full import into the solution; otherwise the given
                // project is updated in place and returned unchanged.
                if (project == null)    // Complete import
                {
                    project = _ifcImportAdapter.Import(model, solution);
                }
                else                    // Partial update
                {
                    _ifcImportAdapter.Update(model, project);
                }

                if (project != null)
                {
                    project.IfcFileName = model.FileName;
                    // A failure to read the write time only logs a message; the file name is
                    // already stored and the import still counts as done.
                    try
                    {
                        if (!string.IsNullOrEmpty(model.FileName))
                        {
                            project.IfcFileLastModificationUtcTime = System.IO.File.GetLastWriteTimeUtc(model.FileName);
                        }
                    }
                    catch (Exception exception)
                    {
                        ErrorManager.OutputMessage("Failed to get ifc-file last write time during import." + exception.Message, false);
                    }
                }
            }
            finally
            {
                // Unsubscribing here matters because the adapter outlives this call; otherwise
                // each later import would notify this listener again.
                ProjectArchNodeBase.LockIfcState = false;

                // Unsubscibe an event.
                _ifcImportAdapter.ModelImportCompleted -= OnModelImportCompleted;
            }

            return project;
        }


        void OnModelImportCompleted(object sender, IfcOperationCompletedEventArgs e)
        {
            ErrorMessageListener.Notify(e.ErrorMessage);
        }
    }

    class IfcOperationCompletedEventArgs : EventArgs
    {
        public string ErrorMessage { get; set; }

        public IfcOperationCompletedEventArgs(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }
    }
}
