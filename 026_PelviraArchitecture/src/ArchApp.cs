/*
 * Keeps the architecture solution, its panel view models and its IFC workflows tied to whichever
 * CAD document is active, with most state kept per document in dictionaries keyed by the document
 * Guid. The Solution property loads a cached SolutionNode from the project tree. UpdateProject
 * copies its projects into an observable solution, and InitializeUi mirrors those observables into
 * the panel's tree view models through a converter. Command and document events close and reopen
 * one read transaction per document, and they apply queued storey moves once changes complete.
 * UpdateProject dereferences the panel view model whenever a solution exists, so InitializeUi has
 * to run before it.
 */
using Pelvira.DatabaseServices;
using Pelvira.Architecture.Controls;
using Pelvira.Architecture.Ifc;
using Pelvira.Architecture.Ifc.Tools;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.ViewModels;
using Pelvira.Ifc.IfcViewer;
using Pelvira.Ifc.IfcViewer.Tools;
using Pelvira.Projects;
using LorreVan;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Класс AppBase берет на себя инициализацию классов для работы с Multicad API.
    /// </summary>
    internal class ArchApp : AppBase
    {
        #region Fields

        /// <summary>
        /// Maps each document id to its observable solution. UpdateProject adds entries, and
        /// closing a document or finding no solution removes them. InitializeUi keeps the panel's
        /// solution view models in step with the Items of this container.
        /// </summary>
        private readonly ObservableDictionaryContainer<Guid, IObservableSolutionNode> _docIdToObservableSolutionMap = new ObservableDictionaryContainer<Guid, IObservableSolutionNode>();
        /// <summary>
        /// Holds at most one open global read transaction per document id, because
        /// StartGlobalTransaction skips ids that are already present. CloseGlobalTransaction
        /// disposes the transaction and then removes its entry.
        /// </summary>
        private readonly Dictionary<Guid, NodeStorageTransaction> _globalTransactions = new Dictionary<Guid, NodeStorageTransaction>();
        /// <summary>
        /// Holds pending storey moves: each product entity id maps to the long name of its target
        /// storey. Registering an id again overwrites the earlier name, and
        /// ProcessStoreyPropertyChanged empties the whole map after every run.
        /// </summary>
        private readonly Dictionary<Guid, string> _storeyPropertyChangedCollector = new Dictionary<Guid, string>();
        /// <summary>
        /// Keeps the model-to-view-model synchronization created in InitializeUi referenced for the
        /// lifetime of the app.
        /// </summary>
        private ConvertingCollectionObserver<IObservableSolutionNode, SolutionTreeViewModel> _solutionModelToViweModelSynchronizer;
        /// <summary>
        /// Holds the cached solution. A null value makes the next read of Solution reload it from
        /// the project tree.
        /// </summary>
        private SolutionNode _solution;
        private IProjectTreeViewModelBuilder _treeViewModelBuilder;
        private IFromDocumentSolutionProvider _fromDocumentSolutionProvider;
        private AppPanelViewModel _panelVM;
        private McEntityTypeNameProvider _entityTypeNameProvider;
        private LevelFormatter _levelFormatter;
        private IfcExportAdapter _ifcExportAdapter;
        private IIfcModelProvider _emptryIfcModelProvider;
        private ArchitecturePanelProjectAdapter _panelProjectAdapter;
        /// <summary>
        /// Storey long-name caches, keyed by building id and by database entity id. Null means not
        /// built yet; each map is created on first use and both are dropped together by
        /// ClearStoreyLongNamesCache.
        /// </summary>
        private Dictionary<Guid, List<string>> _storeyNamesByBuildingId = null;
        private Dictionary<Guid, List<string>> _storeyNamesByDbEntityId = null;
        #endregion // Fields

        #region Constructor
        public ArchApp()
        : base()
        {
            // Sets the default persister. PostProcessImportedIfcProject passes this persister to
            // the IFC store when it saves the source model, and the property setter can replace
            // it.
            FilePersister = new McFilePersister();
        }

        /// <summary>
        /// Returns the backing field directly, so the value is null until GetPanelProjectAdapter
        /// has run; InitializeUi calls that method.
        /// </summary>
        internal ArchitecturePanelProjectAdapter ProjectTab { get { return _panelProjectAdapter; } }

        public IFilePersister FilePersister { get; set; }
        #endregion // Constructor

        #region Properties
        public ObservableDictionaryContainer<Guid, IObservableSolutionNode> ObservableSolutions { get { return _docIdToObservableSolutionMap; } }

        /// <summary>
        /// Loads the solution lazily from the Root_ARCH project. If CreateArchSolutionFromMcProject
        /// returns null, _solution stays null and every later read repeats the lookup.
        /// </summary>
        public SolutionNode Solution
        {
            get
            {
                if (_solution == null)
                {
                    McProject project = McProjectManager.GetProject(McProjectManager.Root_ARCH);
                    SolutionNode solution = CreateArchSolutionFromMcProject(project);
                    SetSolution(solution);
                }
                return _solution;
            }
        }

        public IProjectTreeViewModelBuilder TreeViewModelBuilder
        {
            get
            {
                // Created once and bound to EntityTypeNameProvider. InitializeUi hands the builder
                // to the converter that turns observable solutions into tree view models.
                return _treeViewModelBuilder ?? (_treeViewModelBuilder = new McArchProjectTreeViewModelBuilder(EntityTypeNameProvider));
            }
        }

        public IFromDocumentSolutionProvider FromDocumentSolutionProvider
        {
            get
            {
                // Like the other lazily created properties here, assigning null through the setter
                // makes the next read build a fresh default instance.
                return _fromDocumentSolutionProvider ?? (_fromDocumentSolutionProvider = new FromMcDocumentSolutionProvider());
            }
            set
            {
                _fromDocumentSolutionProvider = value;
            }
        }

        public McEntityTypeNameProvider EntityTypeNameProvider
        {
            get
            {
                return _entityTypeNameProvider ?? (_entityTypeNameProvider = new McEntityTypeNameProvider());
            }
        }

        public LevelFormatter LevelFormatter
        {
            get
            {
                // Built with the base class's ParamManager. GetIfcImporter passes this formatter
                // to every IfcImportAdapter it creates.
                return _levelFormatter ?? (_levelFormatter = new LevelFormatter(ParamManager));
            }
            set
            {
                _levelFormatter = value;
            }
        }

        /// <summary>
        /// When left null, the dialog-based IfcImport overload reads the model through a
        /// FromFileIfcModelProvider over its file dialog.
        /// </summary>
        public IIfcModelProvider IfcImportModelProvider { get; set; }

        /// <summary>
        /// When left null, IfcExport creates a file dialog provider that is preset with the
        /// project's IFC file name.
        /// </summary>
        public IFilenameProvider IfcExportFilenameProvider { get; set; }

        public IfcExportAdapter IfcExportAdapter
        {
            get
            {
                return _ifcExportAdapter ?? (_ifcExportAdapter = new IfcExportAdapter());
            }
            set
            {
                _ifcExportAdapter = value;
            }
        }

        public IIfcModelProvider EmptyIfcModelProvider
        {
            get
            {
                return _emptryIfcModelProvider ?? (_emptryIfcModelProvider = new EmptyIfcModelProvider());
            }
            set
            {
                _emptryIfcModelProvider = value;
            }
        }
        #endregion // Properties

        /// <summary>
        /// Passing null forces the next read of Solution to reload from the project tree.
        /// </summary>
        public void SetSolution(SolutionNode solution)
        {
            _solution = solution;
            ClearStoreyLongNamesCache(); // Чтобы новые имена сразу появились в панели свойств участка.
        }

        /// <summary>
        /// Publishes the current solution's projects to the panel. With no solution, the current
        /// document's observable entry is removed. Otherwise the entry is fetched or created, the
        /// panel's current selection is switched, and the projects are copied under a read
        /// transaction.
        /// </summary>
        public void UpdateProject()
        {
            SolutionNode solution = Solution;
            if (solution == null)
            {
                _docIdToObservableSolutionMap.Remove(CurrentDocumentId);
                return;
            }
            // The cast holds because this method is the only shown place that stores entries, and
            // it always stores ObservableSolutionNode instances.
            ObservableSolutionNode observableSolution = (ObservableSolutionNode)ObservableSolutions.GetItemBy(CurrentDocumentId);
            if (observableSolution == null)
            {
                observableSolution = new ObservableSolutionNode();
                ObservableSolutions.Set(observableSolution, CurrentDocumentId);
            }
            // Looks for the view model the synchronizer produced for this observable. When none
            // exists yet, the panel shows the empty placeholder solution.
            SolutionTreeViewModel vmOfCurrentSolution = _panelVM.Solutions.FirstOrDefault(vm => object.Equals(vm.Solution, observableSolution));
            if (vmOfCurrentSolution == null)
            {
                vmOfCurrentSolution = SolutionTreeViewModel.EmptySolution;
            }
            _panelVM.CurrentSolution = vmOfCurrentSolution;
            // Projects are copied only if a read transaction could be opened. On a null
            // transaction the observable keeps its previous projects, although CurrentSolution has
            // already been switched.
            using (NodeStorageTransaction transaction = NodeStorageTransaction.BeginWith(solution, TransactionTypes.Read))
            {
                if (transaction != null)
                {
                    observableSolution.SetProjects(solution.Projects);
                }
            }
        }

        /// <summary>
        /// Builds the panel view model and starts mirroring ObservableSolutions.Items into
        /// _panelVM.Solutions. It also creates the project adapter and a controller over that
        /// adapter's solution panel, then passes both to the base UI setup.
        /// </summary>
        public void InitializeUi()
        {
            _panelVM = new AppPanelViewModel();
            _solutionModelToViweModelSynchronizer = new ConvertingCollectionObserver<IObservableSolutionNode, SolutionTreeViewModel>();
            _solutionModelToViweModelSynchronizer.SetupSyncronization(
                ObservableSolutions.Items,
                _panelVM.Solutions,
                new SolutionToViewModelConverter(TreeViewModelBuilder));
            // The panel starts on the empty placeholder until UpdateProject selects a real
            // solution.
            _panelVM.CurrentSolution = SolutionTreeViewModel.EmptySolution;
            ArchitecturePanelProjectAdapter panelProjAdapter = GetPanelProjectAdapter();
            IAppPanelController controller = new AppPanelController(panelProjAdapter.SolutionPanel);
            InitializeUiCore(controller, _panelVM);
        }

        /// <summary>
        /// Returns null when no document is active or when the current document has no open global
        /// transaction.
        /// </summary>
        public NodeStorageTransaction GetGlobalTransaction()
        {
            Guid docId = CurrentDocumentId;
            if (docId == Guid.Empty)
            {
                return null;
            }
            NodeStorageTransaction transaction;
            if (!_globalTransactions.TryGetValue(docId, out transaction))
            {
                transaction = null;
            }
            return transaction;
        }

        public void CloseGlobalTransaction()
        {
            CloseGlobalTransaction(CurrentDocumentId);
        }

        /// <summary>
        /// Does nothing when no document is active. It is idempotent per document, so repeated
        /// calls, for example on activation and again after a command, keep the first transaction.
        /// </summary>
        public void StartGlobalTransaction()
        {
            Guid docId = CurrentDocumentId;
            if (docId == Guid.Empty)
            {
                return;
            }
            if (_globalTransactions.ContainsKey(docId))
            {
                return;
            }
            _globalTransactions[docId] = NodeStorageTransaction.Begin(TransactionTypes.Read);
        }

        /// <summary>
        /// Drops the cached solution so that Solution reloads from the newly active document. It
        /// then opens that document's read transaction before the base handler runs.
        /// </summary>
        protected override void OnDocumentActivated(ContainerEventArgs e)
        {
            SetSolution(null);
            StartGlobalTransaction();
            base.OnDocumentActivated(e);
        }

        /// <summary>
        /// Applies queued storey moves first, so that the property refresh that follows already
        /// reflects the moved products.
        /// </summary>
        public override void OnChangesCompleted(IContainer document, McObjectId[] changedObjects)
        {
            ProcessStoreyPropertyChanged();
            OnUpdateNodeProperties();
            base.OnChangesCompleted(document, changedObjects);
        }

        public override void OnCommandEnded()
        {
            base.OnCommandEnded();
            // Начать глобальную транзакцию после завершения выполнения команды.
            StartGlobalTransaction();
        }

        /// <summary>
        /// Together with OnCommandEnded this means a document holds no global transaction while a
        /// command runs, and it holds one read transaction between commands.
        /// </summary>
        public override void OnCommandStarted()
        {
            base.OnCommandStarted();
            // Закрыть глобальную транзакцию до начала выполнения команды.
            CloseGlobalTransaction();
        }

        /// <summary>
        /// Uses the solution read from the closing document itself, not the cached Solution, to
        /// delete its temporary IFC database files. The transaction is closed by the closing
        /// document's id. The panel and cached solution are reset only when no document remains
        /// current.
        /// </summary>
        protected override void OnDocumentClosed(ContainerEventArgs e)
        {
            SolutionNode fromDocumentSolution = FromDocumentSolutionProvider.Provide(e.Document);
            DeleteTempDbFilesOfSourceIfcProjects(fromDocumentSolution);
            CloseGlobalTransaction(e.Document.Id);
            if (CurrentDocument == null)
            {
                if(_panelVM != null)
                {
                    _panelVM.CurrentSolution = SolutionTreeViewModel.EmptySolution;
                }
                SetSolution(null);
            }
            ObservableSolutions.Remove(e.Document.Id);
            base.OnDocumentClosed(e);
        }

        #region Public static functions
        /// <summary>
        /// Follows the path Root_ARCH root node, then its child "solution", then node storage. It
        /// returns null if any level is missing or if the created node is not a SolutionNode.
        /// </summary>
        public static SolutionNode CreateArchSolutionFromMcProject(McProject mcProject)
        {
            if (mcProject == null)
            {
                return null;
            }
            McPrjNode rootNode = mcProject.GetRootNode(McProjectManager.Root_ARCH, false);
            if (rootNode == null)
            {
                return null;
            }
            McPrjNode solutionPrjNode = rootNode.GetChildNode("solution");
            if (solutionPrjNode == null)
            {
                return null;
            }
            ArchNodeBase arhNode = McPrjNodeStorage.CreateFrom(solutionPrjNode);
            return arhNode as SolutionNode;
        }
        #endregion // Public static functions

        #region Private function
        /// <summary>
        /// Does nothing when the document has no open transaction. Otherwise it disposes the
        /// transaction before removing its entry.
        /// </summary>
        private void CloseGlobalTransaction(Guid documentId)
        {
            NodeStorageTransaction transaction;
            if (_globalTransactions.TryGetValue(documentId, out transaction))
            {
                transaction.Dispose();
                _globalTransactions.Remove(documentId);
            }
        }

        /// <summary>
        /// Opens a read-write transaction on the solution and asks each project's IFC store to
        /// delete its temporary database file. Projects without a store are skipped, and nothing
        /// happens if no transaction could be opened.
        /// </summary>
        private void DeleteTempDbFilesOfSourceIfcProjects(SolutionNode solution)
        {
            using (NodeStorageTransaction ssc = NodeStorageTransaction.BeginWith(solution, TransactionTypes.ReadWrite))
            {
                if (ssc != null)
                {
                    foreach (ProjectNode project in solution.Projects)
                    {
                        IfcProjectStoreNode storeNode = project.IfcProjectStore;
                        if (storeNode != null)
                        {
                            storeNode.DeleteTempDbFile();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both overloads forward to the panel view model and are no-ops before InitializeUi has
        /// created it.
        /// </summary>
        public void OnUpdateNodeProperties(IModelObject node)
        {
            if(_panelVM != null)
            {
                _panelVM.OnUpdateNodeProperties(node);
            }
        }

        public void OnUpdateNodeProperties()
        {
            if (_panelVM != null)
            {
                _panelVM.OnUpdateNodeProperties();
            }
        }

        /// <summary>
        /// The last registration for a product wins. The move itself happens only in the next
        /// OnChangesCompleted.
        /// </summary>
        public void RegisterStoreyPropertyChanged(Guid productEntityId, string newStoreyLongName)
        {
            _storeyPropertyChangedCollector[productEntityId] = newStoreyLongName;
        }

        public void UnregisterStoreyPropertyChanged(Guid productEntityId)
        {
            _storeyPropertyChangedCollector.Remove(productEntityId);
        }

        /// <summary>
        /// Moves each queued product to the storey named for it, inside a single read-write
        /// transaction. An entry is skipped when its entity, project node or product cannot be
        /// resolved, when its building has no storey with that long name, or when the product is
        /// already on that storey. A copy is made for every floor plan of the target storey that
        /// lacks an instance.
        /// </summary>
        private void ProcessStoreyPropertyChanged()
        {
            if (_storeyPropertyChangedCollector.Count == 0)
            {
                return;
            }
            try
            {
                using (NodeStorageTransaction transaction = NodeStorageTransaction.Begin(TransactionTypes.ReadWrite))
                {
                    if(transaction == null)
                    {
                        return;
                    }
                    foreach (KeyValuePair<Guid, string> item in _storeyPropertyChangedCollector)
                    {
                        string newStoreyLongName = item.Value;
                        using (McDbEntity dbEntity = new McObjectId(item.Key).GetObjectOfType<McDbEntity>())
                        {
                            if (dbEntity == null)
                            {
                                continue;
                            }
                            using (McObjNode prjNode = dbEntity.ProjectNode)
                            {
                                if (prjNode == null)
                                {
                                    continue;
                                }
                                ProductNodeBase product = McPrjNodeStorage.GetFromCacheOrCreateActivated(prjNode, transaction) as ProductNodeBase;
                                if (product == null)
                                {
                                    continue;
                                }
                                IStoreyCollection storeys = product.Building.Storeys;
                                // If several storeys share the long name, the first one in the
                                // collection wins. GetStoreyLongNamesOf lists each name only once,
                                // so the user cannot pick the other storeys.
                                StandardStoreyNode newStorey = storeys.FirstOrDefault(storey => storey.LongName == newStoreyLongName);
                                if (newStorey == null)
                                {
                                    continue;
                                }
                                if (product.Storey.Id == newStorey.Id)
                                {
                                    continue;
                                }
                                // Example: the target storey has two floor plans, the product
                                // already exists on the first, and the copy to the second returns
                                // null. The flag is still true, so the original is erased. A
                                // target storey with no floor plans leaves the flag false.
                                bool isOnNewStorey = false;
                                foreach (FloorPlanNode newFloorPlan in newStorey.FloorPlans)
                                {
                                    ProductNodeBase productOnNewFloorPlan = product.Position.GetProductInstanceOn(newFloorPlan);
                                    if (productOnNewFloorPlan != null)
                                    {
                                        isOnNewStorey = true;
                                    }
                                    else
                                    {
                                        ProductNodeBase newProductNode = product.CopyTo(newFloorPlan);
                                        if (newProductNode != null)
                                        {
                                            isOnNewStorey = true;
                                        }
                                        if (newProductNode != null && newFloorPlan.IsOnDrawing)
                                        {
                                            newProductNode.PlaceOnDrawing();
                                        }
                                    }
                                }
                                // The original is erased only when the new storey holds a copy or
                                // an existing instance of the product.
                                if (isOnNewStorey)
                                {
                                    product.Erase();
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Clearing in finally means entries that were skipped, or that were interrupted by
                // an exception or a null transaction, are discarded and not retried.
                _storeyPropertyChangedCollector.Clear();
            }
        }

        /// <summary>
        /// Static entry point that clears the caches of the app in ARRoot.App; it does nothing when
        /// there is no app.
        /// </summary>
        public static void ClearStoreyLongNamesAppCache()
        {
            ArchApp archApp = ARRoot.App;
            if (archApp != null)
            {
                archApp.ClearStoreyLongNamesCache();
            }
        }

        public virtual void ClearStoreyLongNamesCache()
        {
            _storeyNamesByBuildingId = null;
            _storeyNamesByDbEntityId = null;
        }

        /// <summary>
        /// Returns the distinct long names of the building's storeys in collection order, caching
        /// them per building id. For example, storeys named "1", "2", "1" give ["1", "2"]. The
        /// cached list itself is returned, so a caller that changes it also changes the cache. A
        /// null building gets a new, uncached empty list.
        /// </summary>
        public List<string> GetStoreyLongNamesOf(BuildingNode building)
        {
            if (building != null)
            {
                List<string> storeyLongNames;
                // A freshly created map cannot contain the building, so the lookup is skipped on
                // that branch.
                if (_storeyNamesByBuildingId == null)
                {
                    _storeyNamesByBuildingId = new Dictionary<Guid, List<string>>();
                }
                else if (_storeyNamesByBuildingId.TryGetValue(building.Id, out storeyLongNames))
                {
                    return storeyLongNames;
                }
                storeyLongNames = new List<string>();
                foreach (StandardStoreyNode storey in building.Storeys)
                {
                    string storeyLongName = storey.LongName;
                    if (!storeyLongNames.Contains(storeyLongName))
                    {
                        storeyLongNames.Add(storeyLongName);
                    }
                }
                _storeyNamesByBuildingId[building.Id] = storeyLongNames;
                return storeyLongNames;
            }
            return new List<string>();
        }

        /// <summary>
        /// Caches by the entity's id only, so a later call for the same entity returns the cached
        /// list whatever prjNode is passed. The list is shared with the per-building cache. When no
        /// transaction opens or the product has no building, an uncached empty list is returned and
        /// the next call tries again.
        /// </summary>
        public List<string> GetStoreyLongNamesOf(McDbEntity dbEntity, McPrjNode prjNode)
        {
            if (dbEntity != null)
            {
                Guid id = dbEntity.ID.ToGuid();
                List<string> storeyLongNames;
                if (_storeyNamesByDbEntityId == null)
                {
                    _storeyNamesByDbEntityId = new Dictionary<Guid, List<string>>();
                }
                else if (_storeyNamesByDbEntityId.TryGetValue(id, out storeyLongNames))
                {
                    return storeyLongNames;
                }
                ProductNodeBase productNode;
                using (NodeStorageTransaction nsc = McPrjNodeStorage.TryCreateFrom<ProductNodeBase>(prjNode, TransactionTypes.Read, out productNode))
                {
                    if (nsc != null)
                    {
                        BuildingNode building = productNode.Building;
                        if (building != null)
                        {
                            storeyLongNames = GetStoreyLongNamesOf(building);
                            _storeyNamesByDbEntityId[id] = storeyLongNames;
                            return storeyLongNames;
                        }
                    }
                }
            }
            return new List<string>();
        }
        #endregion // Private function

        #region ifc
        /// <summary>
        /// Uses IfcImportModelProvider when it is set, and otherwise reads the file chosen in the
        /// import dialog. The dialog provider is disposed only after the whole import has finished.
        /// </summary>
        public ProjectNode IfcImport(ISolutionProvider solutionProvider, IProgressListener progressListener, bool bPlaceFloorPlansOnDrawing, bool bImport3DModel)
        {
            using (IfcFileNameDialogProvider fileNameProvider = new IfcFileNameDialogProvider(null,
                Resources.IfcImportCommand_DialogCaption, false))
            {
                IIfcModelProvider ifcImportModelProvider = IfcImportModelProvider ?? new FromFileIfcModelProvider(fileNameProvider);
                return IfcImport(solutionProvider, ifcImportModelProvider, progressListener, bPlaceFloorPlansOnDrawing, bImport3DModel);
            }
        }

        /// <summary>
        /// Returns null when any input, model, destination solution or transaction is missing, or
        /// when import or post-processing fails. The destination is emptied only when its provider
        /// reports that the user was prompted, and it becomes the app's Solution before the import
        /// runs. The import transaction is closed before post-processing, which opens its own
        /// transaction.
        /// </summary>
        public ProjectNode IfcImport(ISolutionProvider solutionProvider, IIfcModelProvider ifcModelProvider, IProgressListener progressListener, bool bPlaceFloorPlansOnDrawing, bool bImport3DModel)
        {
            if (solutionProvider == null)
            {
                return null;
            }
            if (ifcModelProvider == null)
            {
                return null;
            }
            using (Model model = ifcModelProvider.GetModel())
            {
                if (model == null)
                {
                    return null;
                }
                bool solutionIsUserPromptedToSelectAction;
                SolutionNode destinationSolution = solutionProvider.Provide(out solutionIsUserPromptedToSelectAction);
                if (destinationSolution == null)
                {
                    return null;
                }
                ProjectNode importedProject;
                using (NodeStorageTransaction transaction = NodeStorageTransaction.BeginWith(destinationSolution, TransactionTypes.ReadWrite))
                {
                    if (transaction == null)
                    {
                        return null;
                    }
                    if (solutionIsUserPromptedToSelectAction)
                    {
                        destinationSolution.ClearContent();
                    }
                    SetSolution(destinationSolution);
                    IfcImporter ifcImporter = GetIfcImporter();
                    importedProject = ifcImporter.Import(model, destinationSolution);
                    if (importedProject == null)
                    {
                        return null;
                    } 
                }
                // Example: with bImport3DModel true and bPlaceFloorPlansOnDrawing false, the
                // options are 4 | 8 | 16 = 28. PersistSourceIfcModel is always added, so
                // post-processing never takes its None shortcut here.
                IfcImportOptions ifcProjectProcessOptions = IfcImportOptions.None;
                if (bImport3DModel)
                {
                    ifcProjectProcessOptions |= IfcImportOptions.PlaceUnsupportedProductsOnDrawing;
                    ifcProjectProcessOptions |= IfcImportOptions.PlaceCompleteModel;
                }
                if (bPlaceFloorPlansOnDrawing)
                {
                    ifcProjectProcessOptions |= IfcImportOptions.PlaceAllProjectFloorPlans;
                }
                ifcProjectProcessOptions |= IfcImportOptions.PersistSourceIfcModel;
                if(!PostProcessImportedIfcProject(model, importedProject, ifcProjectProcessOptions, progressListener))
                {
                    return null;
                }
                return importedProject;
            }
        } // IfcImport

        /// <summary>
        /// Re-reads the project's IFC file and updates the project in place. Non-IFC projects and
        /// missing files are skipped. The options are 2 | 4 | 16 = 22, so no complete model is
        /// placed here; Create3DModel then rebuilds the 3D view from the updated project.
        /// </summary>
        public void IfcUpdate(ProjectNode project)
        {
            if (project == null)
            {
                return;
            }
            if (project.IfcState == IfcNodeState.NotIfc)
            {
                return;
            }
            using (NodeStorageTransaction transaction = NodeStorageTransaction.BeginWith(project, TransactionTypes.ReadWrite))
            {
                if (transaction == null)
                {
                    return;
                }
                string ifcFileName = project.IfcFileName;
                if (!System.IO.File.Exists(ifcFileName))
                {
                    return;
                }
                IfcImporter ifcImporter = GetIfcImporter();
                SpecifiedFileIfcModelProvider ifcModelProvider = new SpecifiedFileIfcModelProvider(ifcFileName);
                Model model = ifcModelProvider.GetModel();
                ifcImporter.Update(model, project);
                IfcImportOptions ifcProjectProcessingOptions =
                    IfcImportOptions.PlaceProductsForFloorPlansOnDrawing |
                    IfcImportOptions.PlaceUnsupportedProductsOnDrawing |
                    IfcImportOptions.PersistSourceIfcModel;
                PostProcessImportedIfcProject(model, project, ifcProjectProcessingOptions, null);
                Create3DModel(project);
            }
        }

        /// <summary>
        /// Builds the complete 3D model before opening the transaction. It then fills the project's
        /// IFC store, creating one if needed, and places objects according to the flags. It returns
        /// false only when no transaction opens, and returns true at once for None.
        /// </summary>
        private bool PostProcessImportedIfcProject(Model model,
            ProjectNode project, IfcImportOptions importOptions, IProgressListener progressListener)
        {
            if (importOptions == IfcImportOptions.None)
            {
                return true;
            }
            IMcIfcEntity completeModel = null;
            if (importOptions.HasFlag(IfcImportOptions.PlaceCompleteModel))
            {
                completeModel = IfcView3D(new SpecifiedIfcModelProvider(model), progressListener, false); // Не удалять модель, так как она будет нужна для кэширования ifc-файла.
            }
            using (NodeStorageTransaction transaction = NodeStorageTransaction.BeginWith(project, TransactionTypes.ReadWrite))
            {
                if (transaction == null)
                {
                    return false;
                }
                IfcProjectStoreNode ifcStore = project.IfcProjectStore ?? new IfcProjectStoreNode(project);
                if (importOptions.HasFlag(IfcImportOptions.PlaceCompleteModel))
                {
                    ifcStore.ModelRoot = completeModel;
                }
                if (importOptions.HasFlag(IfcImportOptions.PlaceUnsupportedProductsOnDrawing))
                {
                    // With both PlaceUnsupportedProductsOnDrawing and PersistSourceIfcModel set,
                    // SetModel is called twice with the same model; only the second call is
                    // followed by PersistModel.
                    ifcStore.SetModel(model);
                }
                PlaceImportedObjectsOnDrawing(project, importOptions);
                if (importOptions.HasFlag(IfcImportOptions.PersistSourceIfcModel))
                {
                    ifcStore.SetModel(model);
                    ifcStore.PersistModel(FilePersister);
                }
            }
            return true;
        }

        /// <summary>
        /// PlaceAllProjectFloorPlans and PlaceProductsForFloorPlansOnDrawing are meant to be
        /// exclusive. If both are set, a message is written, and the else-if still lets the full
        /// floor-plan placement take precedence.
        /// </summary>
        private void PlaceImportedObjectsOnDrawing(ProjectNode importedProject, IfcImportOptions placeObjectsType)
        {
            if (placeObjectsType.HasFlag(IfcImportOptions.PlaceAllProjectFloorPlans) &&
                placeObjectsType.HasFlag(IfcImportOptions.PlaceProductsForFloorPlansOnDrawing))
            {
                ErrorManager.OutputMessage("Использована недопустимая комбинация флагов обработки 3d ifc модели.");
            }
            if (placeObjectsType.HasFlag(IfcImportOptions.PlaceAllProjectFloorPlans))
            {
                PlaceFloorPlansOnDrawing(importedProject);
            }
            else if (placeObjectsType.HasFlag(IfcImportOptions.PlaceProductsForFloorPlansOnDrawing))
            {
                // Only floor plans that are already on the drawing have their not-yet-placed
                // products placed. Floor plans that are not on the drawing are left alone.
                FloorPlanNode[] floorPlanNodes = importedProject.NodeStorage.GetChildren<FloorPlanNode>(true).ToArray();
                foreach (FloorPlanNode floorPlan in floorPlanNodes)
                {
                    if (floorPlan.IsOnDrawing)
                    {
                        foreach(ProductNodeBase productNode in floorPlan.GetProducts())
                        {
                            if (!productNode.IsPlaced)
                            {
                                productNode.PlaceOnDrawing();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exports only projects that belong to the current Solution. The filename provider is
        /// disposed in finally when it is IDisposable, and this applies to an injected
        /// IfcExportFilenameProvider as well. A null or empty name cancels the export, and the
        /// exported model is disposed immediately.
        /// </summary>
        public void IfcExport(ProjectNode exportedProject)
        {
            if (exportedProject == null)
            {
                return;
            }
            if (!object.Equals(exportedProject.Solution, Solution))
            {
                return;
            }
            IFilenameProvider filenameProvider = IfcExportFilenameProvider ?? new IfcFileNameDialogProvider(
                exportedProject.IfcFileName, Resources.IfcExportCommand_DialogCaption, true);
            string ifcFileName;
            try
            {
                ifcFileName = filenameProvider.Provide();
            }
            finally
            {
                IDisposable disposableProvider = filenameProvider as IDisposable;
                if (disposableProvider != null)
                {
                    disposableProvider.Dispose();
                }
            }
            if (string.IsNullOrEmpty(ifcFileName))
            {
                return;
            }
            IfcExporter ifcExporter = new IfcExporter(IfcExportAdapter);
            using (ifcExporter.ExportFrom(exportedProject, ifcFileName)){}
        }

        /// <summary>
        /// This overload has no progress listener and lets the viewer dispose the model after
        /// displaying it.
        /// </summary>
        public IMcIfcEntity IfcView3D(IIfcModelProvider ifcModelProvider)
        {
            return IfcView3D(ifcModelProvider, null, true);
        }

        /// <summary>
        /// Returns null when the IFC viewer app has not been initialized.
        /// </summary>
        public IMcIfcEntity IfcView3D(IIfcModelProvider ifcModelProvider, IProgressListener progressListener, bool bDisposeOfModel)
        {
            IfcViewerApp ifcViewerApp = IfcViewerInitializer.IfcViewerApp;
            if (ifcViewerApp != null)
            {
                return ifcViewerApp.IfcView3D(ifcModelProvider, progressListener, bDisposeOfModel);
            }
            return null;
        }

        /// <summary>
        /// Requires a project and a current document. It deletes the store's previous 3D model,
        /// exports the project to an in-memory model (no file name), and views that model. The
        /// store's ModelRoot is set even when viewing returns null.
        /// </summary>
        public virtual void Create3DModel(ProjectNode project)
        {
            IContainer currentDocument = CurrentDocument;
            if(project != null && currentDocument != null)
            {
                IfcProjectStoreNode ifcStore = project.IfcProjectStore;
                if(ifcStore == null)
                {
                    ifcStore = new IfcProjectStoreNode(project);
                }
                ifcStore.Delete3DModel(currentDocument);
                IfcExporter ifcExporter = new IfcExporter(IfcExportAdapter);
                using(Model ifcModel = ifcExporter.ExportFrom(project, null))
                {
                    IMcIfcEntity mcIfcEntity;
                    try
                    {
                        // The viewer's executed handling is disabled only while the entity is
                        // created and is restored in finally. The OnExecuted call below is then
                        // raised explicitly, after the file name and modification time have been
                        // attached.
                        Viewer.IsDisabledOnExecuted = true;
                        mcIfcEntity = IfcView3D(new SpecifiedIfcModelProvider(ifcModel));
                    }
                    finally
                    {
                        Viewer.IsDisabledOnExecuted = false;
                    }
                    ifcStore.ModelRoot = mcIfcEntity;
                    if(mcIfcEntity != null)
                    {
                        IfcProjectNode node = new IfcProjectNode(mcIfcEntity, null);
                        node.IfcFileName = project.IfcFileName;
                        node.IfcFileLastModificationUtcTime = project.IfcFileLastModificationUtcTime;
                    }
                    Viewer.OnExecuted(this, new IfcView3dExecutedEventArgs(project.IfcFileName, mcIfcEntity as McIfcEntity));
                }
            }
        }

        /// <summary>
        /// Builds a new importer on every call, using the current LevelFormatter and reporting
        /// errors to the CAD console.
        /// </summary>
        private IfcImporter GetIfcImporter()
        {
            IfcImportAdapter ifcImportAdapter = new IfcImportAdapter() { LevelFormatter = LevelFormatter };
            IfcImporter ifcImporter = new IfcImporter(ifcImportAdapter) { ErrorMessageListener = CadConsoleNotifier.Get() };
            return ifcImporter;
        }

        /// <summary>
        /// Bit flags, so options combine with OR; for example 2 | 4 | 16 = 22 is the set that
        /// IfcUpdate uses.
        /// </summary>
        [Flags]
        private enum IfcImportOptions
        {
            None = 0,
            PlaceAllProjectFloorPlans = 1,
            PlaceProductsForFloorPlansOnDrawing = 2,
            PlaceUnsupportedProductsOnDrawing = 4,
            PlaceCompleteModel = 8,
            PersistSourceIfcModel = 16
        } // IfcImportOptions

        /// <summary>
        /// Places nothing when no insertion point can be obtained; otherwise the project's floor
        /// plans are placed stacked.
        /// </summary>
        private void PlaceFloorPlansOnDrawing(ProjectNode project)
        {
            FloorPlanPlacer floorPlanPlacer = new FloorPlanPlacer();
            if (floorPlanPlacer.TryInitInsertPoint())
            {
                floorPlanPlacer.PlaceAllFloorPlansStacked(project);
            }
        }
        #endregion ifc

        #region UI editor
        #region ArchitecturePanelProjectAdapter
        public ArchitecturePanelProjectAdapter GetPanelProjectAdapter()
        {
            // Creates one adapter bound to this app on the first call and returns that same
            // instance afterwards; ProjectTab reads it.
            return _panelProjectAdapter ?? (_panelProjectAdapter = new ArchitecturePanelProjectAdapter(this));
        }
        #endregion // ArchitecturePanelProjectAdapter
        #endregion // UI editor
    }
}
