/*
 * Application object that keeps one IFC solution per open document, keyed by document Id, and
 * exposes IFC import, export, 3D viewing and entity deletion. Activating a document creates its
 * solution if it is missing, and closing the document removes it. Object creation and deletion in
 * a document are forwarded to that document's solution. InitializeIfcUi mirrors IfcSolutions into
 * the panel view model and switches the panel's current solution as documents change. Import and
 * Create3DModel both go through IfcView3D, which runs an IfcViewer against the current document
 * and returns null instead of throwing.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.Architecture;
using Pelvira.Architecture.Ifc.Tools;
using Pelvira.Architecture.Ifc.ViewModels;
using Pelvira.Architecture.ViewModels;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.Controls;
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Architecture.Ifc
{
    class IfcViewerApp : ArchApp, IIfcViewerApp
    {
        /// <summary>
        /// Keeps ifcPanelViewModel.Solutions in step with IfcSolutions.Items; stays null when
        /// InitializeIfcUi gets no view model.
        /// </summary>
        private ConvertingCollectionObserver<IProjectCollectionNode, SolutionTreeViewModel> _solutionsConverter;
        public static string IfcViewerTabName = "IFC";

        /// <summary>
        /// Keyed by document Id; entries are added in EnsureIfcSolutionExistsFor and removed in
        /// OnDocumentClosed.
        /// </summary>
        private readonly ObservableDictionaryContainer<Guid, IProjectCollectionNode> _solutions = new ObservableDictionaryContainer<Guid, IProjectCollectionNode>();

        private IIfcExportAdapter _ifcExportAdapter;
        public IfcViewerApp()
            :base()
        {
            // Default converter from a document to its IFC solution; if it is set to null,
            // EnsureIfcSolutionExistsFor creates no solutions.
            IfcProjectFromDocumentProvider = new DocumentIfcProjectProvider();
        }

        public ObservableDictionaryContainer<Guid, IProjectCollectionNode> IfcSolutions
        {
            get { return _solutions; }
        }

        public IProjectCollectionNode CurrentIfcSolution
        {
            // Null when no document is current or no solution is registered for its Id.
            get
            {
                IContainer document = CurrentDocument;
                return document != null ? IfcSolutions.GetItemBy(document.Id) : null;
            }
        }
        public IFactory<IMcIfcEntity> McIfcEntityFactory { get; set; }

        /// <summary>
        /// New lambdas are subscribed on every call; with a null view model only InitializeUiCore
        /// runs and no synchronization is set up.
        /// </summary>
        public void InitializeIfcUi(IAppPanelController ifcPanelController, AppPanelViewModel ifcPanelViewModel)
        {
            if (ifcPanelViewModel != null)
            {
                DocumentActivated += (sender, e) =>
                    {
                        IProjectCollectionNode curIfcSolution = IfcSolutions.GetItemBy(e.Document.Id);
                        // Picks the panel entry whose ProjectCollection equals this document's
                        // solution, falling back to EmptySolution when none matches.
                        ifcPanelViewModel.CurrentSolution = ifcPanelViewModel.Solutions.FirstOrDefault(vm => Object.Equals(vm.ProjectCollection, curIfcSolution))
                                                            ?? SolutionTreeViewModel.EmptySolution;
                    };
                CurrentDocumentClosed += (sender, e) =>
                {
                    // Clears the panel only when no other document has become current after the
                    // close.
                    if (CurrentDocument == null)
                        ifcPanelViewModel.CurrentSolution = SolutionTreeViewModel.EmptySolution;
                };

                _solutionsConverter = new ConvertingCollectionObserver<IProjectCollectionNode, SolutionTreeViewModel>();
                _solutionsConverter.SetupSyncronization(IfcSolutions.Items, ifcPanelViewModel.Solutions, new SolutionToViewModelConverter(new IfcProjectTreeViewModelBuilder()));
            }
            
            InitializeUiCore(ifcPanelController, ifcPanelViewModel);
        }

        #region IfcImport
        public IIfcModelProvider IfcImportModelProvider { get; set; }
        public ProjectNode IfcImport(ISolutionProvider solutionProvider, IProgressListener progressListener, bool placePlansOnDrawing, bool import3DModel)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                // A preset IfcImportModelProvider takes priority over the file dialog. The using
                // block keeps the dialog alive through the whole import, because the requester may
                // use it in GetModel.
                IIfcModelProvider ifcModelProvider = IfcImportModelProvider ?? new IfcModelDialogRequester(dialog, Pelvira.Architecture.Properties.Resources.IfcImportCommand_DialogCaption, false);
                return IfcImport(solutionProvider, ifcModelProvider, progressListener, placePlansOnDrawing, import3DModel);
            }
        }
        public ProjectNode IfcImport(ISolutionProvider solutionProvider, IIfcModelProvider ifcModelProvider, IProgressListener progressListener, bool placePlansOnDrawing, bool import3DModel)
        {
            // Each missing input or failed step below returns null without a message.
            if (solutionProvider == null)
                return null;
            if (ifcModelProvider == null)
                return null;

            // The model is disposed at the end of this block on every path.
            using (var ifcModel = ifcModelProvider.GetModel())
            {
                if (ifcModel == null)
                    return null;
                SolutionNode solution = solutionProvider.Provide();
                if (solution == null)
                    return null;
                IfcImporter ifcImporter = new IfcImporter()
                {
                    ErrorMessageListener = Pelvira.Architecture.CadConsoleNotifier.Get(),
                };
                IfcImportAdapter adapter = new IfcImportAdapter
                {
                    LevelFormatter = LevelFormatter
                };
                ProjectNode importedProject = ifcImporter.Import(ifcModel, solution, adapter);
                if (importedProject == null)
                    return null;
                IfcProjectStoreNode ifcProjectStore = null;
                if (import3DModel)
                {
                    ifcProjectStore = new IfcProjectStoreNode(importedProject);
                    // disposeOfModel is false so the viewer leaves the model undisposed for
                    // SetModel and PersistModel below.
                    ifcProjectStore.ModelRoot = IfcView3D(new SpecifiedIfcModelProvider(ifcModel), progressListener, false);
                    ifcProjectStore.SetModel(ifcModel);
                }

                if (placePlansOnDrawing)
                {
                    FloorPlanPlacer floorPlanPlacer = new FloorPlanPlacer();
                    // Plans are placed only when an insert point could be initialised; otherwise
                    // this step is skipped without notice.
                    if (floorPlanPlacer.TryInitInsertPoint())
                        floorPlanPlacer.PlaceAllPlansStacked(importedProject);
                }
                // Runs after plan placement; ifcProjectStore is non-null here because it was
                // created under the same flag.
                if (import3DModel)
                    ifcProjectStore.PersistModel(FilePersister);
                return importedProject;
            }
        }
        #endregion //IfcImport
        #region IfcExport
        public IFilenameProvider IfcExportFilenameProvider { get; set; }
        public void IfcExport(ProjectNode exportedProject)
        {
            if (exportedProject == null)
                return;
            // Only projects belonging to this app's current Solution are exported.
            if (!Object.Equals(exportedProject.Solution, this.Solution))
                return;

            IFilenameProvider filenameProvider = IfcExportFilenameProvider ?? new IfcFilenameDialogProvider();
            string filename = filenameProvider.Provide();
            // A null or empty name means no file was chosen, so nothing is exported.
            if (String.IsNullOrEmpty(filename))
                return;

            IfcExporter ifcExporter = new IfcExporter(this.IfcExportAdapter);
            using (var ifcModel = ifcExporter.ExportFrom(exportedProject))
            {
                if (ifcModel != null)
                    ifcModel.Save(filename);
            }
        }

        #endregion //IfcExport
        #region IfcView3D
        /// <summary>
        /// Convenience overload with no progress listener, in which the viewer disposes of the
        /// model after viewing.
        /// </summary>
        public IMcIfcEntity IfcView3D(IIfcModelProvider ifcModelProvider)
        {
            return IfcView3D(ifcModelProvider, null, true);
        }
        /// <summary>
        /// Any exception from View is written to debug output and swallowed, so callers see only a
        /// null result; the finally block detaches the progress listener.
        /// </summary>
        public virtual IMcIfcEntity IfcView3D(IIfcModelProvider ifcModelProvider, IProgressListener progressListener, bool disposeOfModel)
        {
            IMcIfcEntity viewedMcIfcProject = null;
            IfcViewer ifcViewer = new IfcViewer()
            {
                IfcModelProvider = ifcModelProvider,
                MessageListener = CadConsoleNotifier,
                McIfcEntityFactory = this.McIfcEntityFactory,
                McObjectContainer = this.CurrentDocument,
                DisposeOfModel = disposeOfModel
            };
            try
            {
                ifcViewer.ProgressListener = progressListener;
                viewedMcIfcProject = ifcViewer.View();
            }
            catch (Exception e)
            {
                McContext.DebugOutputMessage(e);
            }
            finally
            {
                ifcViewer.ProgressListener = null;
            }
            return viewedMcIfcProject;
        }
        public void ExecuteCommandIfcView3D()
        {
            McContext.ExecuteCommand(IfcViewer.IfcView3DCommandName, true);
        }

        #endregion //IfcView3D

        #region DeleteIfcEntity
        /// <summary>
        /// Only McIfcEntity instances are deleted. The entity is passed through the static
        /// IfcCommands.IfcEntityToDelete, because the command is started by name with no argument.
        /// </summary>
        public void ExecuteCommandDeleteIfcEntity(IMcIfcEntity ifcEntity)
        {
            McIfcEntity mcIfcEntity = ifcEntity as McIfcEntity;
            if (mcIfcEntity != null)
            {
                IfcCommands.IfcEntityToDelete = mcIfcEntity;
                McContext.ExecuteCommand(IfcViewer.DeleteIfcEntityCommandName);
            }
        }

        #endregion //DeleteIfcEntity

        #region IfcModelCreation
        public IIfcExportAdapter IfcExportAdapter
        {
            // Created lazily on first read; assigning null makes the next read create a new
            // default adapter.
            get { return _ifcExportAdapter ?? (_ifcExportAdapter = new IfcExportAdapter()); }
            set { _ifcExportAdapter = value; }
        }

        private IIfcModelProvider _emptryIfcModelProvider;
        public IIfcModelProvider EmptyIfcModelProvider
        {
            // Same lazy pattern as IfcExportAdapter: a null value is replaced by a new
            // EmptyIfcModelProvider on read.
            get { return _emptryIfcModelProvider ?? (_emptryIfcModelProvider = new EmptyIfcModelProvider()); }
            set { _emptryIfcModelProvider = value; }
        }

        /// <summary>
        /// Does nothing without a project or a current document; the new 3D root replaces whatever
        /// the store held.
        /// </summary>
        public void Create3DModel(ProjectNode project)
        {
            IContainer curDocument = CurrentDocument;
            if (project != null && curDocument != null)
            {
                // Reuses the project's existing store when there is one, otherwise creates a store
                // for the project.
                IfcProjectStoreNode ifcProjectStore = project.IfcProjectStore;
                if (ifcProjectStore == null)
                {
                    ifcProjectStore = new IfcProjectStoreNode(project);
                }

                // Clear old 3 model first. View3dCore ask for creation even if model is null.
                ifcProjectStore.Delete3DModel(curDocument);

                IfcExporter ifcExporter = new IfcExporter(IfcExportAdapter);
                using (var ifcModel = ifcExporter.ExportFrom(project))
                {
                    // ModelRoot becomes null when viewing fails, since IfcView3D returns null
                    // instead of throwing.
                    ifcProjectStore.ModelRoot = IfcView3D(new SpecifiedIfcModelProvider(ifcModel));
                }
            }
        }
        #endregion //IfcModelCreation
        #region IArchAppAdapter

        protected override void OnDocumentClosed(ArchDocumentEventArgs e)
        {
            // Drops the document's solution before the base class handles the close.
            IfcSolutions.Remove(e.Document.Id);
            base.OnDocumentClosed(e);
        }
        protected override void OnDocumentActivated(ArchDocumentEventArgs e)
        {
            // The solution is registered before the base call, so it is already in IfcSolutions
            // while base handling runs.
            EnsureIfcSolutionExistsFor(e.Document);
            base.OnDocumentActivated(e);
        }

        #endregion //IArchAppAdapter

        public IConverter<IContainer, IProjectCollectionNode> IfcProjectFromDocumentProvider { get; set; }
        /// <summary>
        /// Creates at most one solution per document Id; an existing entry is left untouched.
        /// </summary>
        private void EnsureIfcSolutionExistsFor(IContainer document)
        {
            // Create new IfcProject and attach to opened document.
            if (document != null && IfcProjectFromDocumentProvider != null && IfcSolutions.GetItemBy(document.Id) == null)
            {
                // DocumentProject is same adapter as in ArchApp. It should be setuped before.
                IfcSolutions.Set(IfcProjectFromDocumentProvider.Convert(document), document.Id);
            }
        }

        /// <summary>
        /// Removes the deleted ids from the document's solution after base processing; documents
        /// with no registered solution are ignored.
        /// </summary>
        public override void OnObjectsDeleted(IContainer document, IEnumerable<Guid> ids)
        {
            base.OnObjectsDeleted(document, ids);

            if (document != null)
            {
                IProjectCollectionNode ifcSolution = IfcSolutions.GetItemBy(document.Id);
                if (ifcSolution != null)
                {
                    ifcSolution.RemoveObjects(ids);
                }
            }
        }

        /// <summary>
        /// Adds the created ids to the document's solution after base processing; documents with no
        /// registered solution are ignored.
        /// </summary>
        public override void OnObjectsCreated(IContainer document, IEnumerable<Guid> ids)
        {
            base.OnObjectsCreated(document, ids);
            if (document != null)
            {
                IProjectCollectionNode ifcSolution = IfcSolutions.GetItemBy(document.Id);
                if (ifcSolution != null)
                {
                    ifcSolution.AddObjects(document, ids);
                }
            }
        }
    }
}
