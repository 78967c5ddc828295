/*
 * Keeps the architecture application's per-session state: the cached solution tree, the
 * per-document global transactions, the pending storey changes and the storey-name caches. The
 * solution is read lazily from the project manager's architecture root, and it is reset by
 * SetSolution or when the last document closes. Command start and end events close and reopen a
 * read transaction for the current document. Storey changes are queued by
 * RegisterFloorPropertyChanged and applied in OnChangesCompleted, before the panel is refreshed.
 * The static upgrade methods bring a stored solution up to ProjectCodeVersion one step at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Commands;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.ViewModels;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Properties;
using Pelvira.DatabaseServices;
using Pelvira.Projects;

namespace Pelvira.Architecture
{
    internal abstract class ArchApp1:ArchAppBase
    {
        #region архитектурное приложение + решение + управление файлом + МСПроект
        public ArchApp1()
        {
            // Every instance starts with the McFilePersister default; callers can swap it through
            // the public setter.
            FilePersister = new McFilePersister();
        }

        public IFilePersister FilePersister { get; set; }

        #region решение (кэш МСПроект)

        /// <summary>
        /// While _solution is null, each read fetches the project again and rebuilds the solution.
        /// A null result is stored as null, so the next read repeats the lookup.
        /// </summary>
        public SolutionNode Solution => _solution ?? CreateAndCacheSolution;

        private SolutionNode _solution;

        /// <summary>
        /// The getter has a side effect: SetSolution caches the result and clears the storey-name
        /// caches.
        /// </summary>
        private SolutionNode CreateAndCacheSolution
        {
            get
            {
                var project = McProjectManager.GetProject(McProjectManager.Root_ARCH);
                var solution = CreateArchSolutionFromMcProject(project);
                SetSolution(solution);
                return solution;
            }
        }

        #endregion

        #endregion

        #region инициализация UI

        #region инициализация компонентов

        /// <summary>
        /// One adapter instance lives as long as the app. InitializeUi binds the tree view model to
        /// it, and UpdateProject refills it, so the panel tree follows the adapter without being
        /// rebuilt.
        /// </summary>
        private readonly ObservableSolutionNode _solutionViewAdapter = new ObservableSolutionNode();

        #region ------свойства части инициализации----

        /// <summary>
        /// The builder is created on first read with the EntityTypeNameProvider current at that
        /// moment. A provider set after that has no effect on the builder.
        /// </summary>
        public IProjectTreeViewModelBuilder TreeViewModelBuilder => _treeViewModelBuilder ?? (_treeViewModelBuilder = new McArchProjectTreeViewModelBuilder(EntityTypeNameProvider));
        private IProjectTreeViewModelBuilder _treeViewModelBuilder;

        /// <summary>
        /// A default is created lazily on first read. Assigning null makes the next read create a
        /// new default.
        /// </summary>
        public IFromDocumentSolutionProvider FromDocumentSolutionProvider
        {
            get { return _fromDocumentSolutionProvider ?? (_fromDocumentSolutionProvider = new FromMcDocumentSolutionProvider()); }
            set { _fromDocumentSolutionProvider = value; }
        }

        private IFromDocumentSolutionProvider _fromDocumentSolutionProvider;

        public IEntityTypeNameProvider EntityTypeNameProvider
        {
            get { return _entityTypeNameProvider ?? (_entityTypeNameProvider = new McEntityTypeNameProvider()); }
            set { _entityTypeNameProvider = value; }
        }

        private IEntityTypeNameProvider _entityTypeNameProvider;

        public LevelFormatter LevelFormatter
        {
            // LevelFormatter is built from the base class's ParamManager when first read, unless
            // one was assigned before.
            get { return _levelFormatter ?? (_levelFormatter = new LevelFormatter(ParamManager)); }
            set { _levelFormatter = value; }
        }

        private LevelFormatter _levelFormatter;

        /// <summary>
        /// The panel view model is stored before InitializeUiCore runs, so OnUpdateNodeProperties
        /// can reach the panel from then on. A null view model is allowed: the tree is not created
        /// and panel refreshes do nothing.
        /// </summary>
        public void InitializeUi(IAppPanelController panelController, AppPanelViewModel panelViewModel)
        {
            _panelVM = panelViewModel;
            if (panelViewModel != null)
            {
                panelViewModel.CurrentSolution = new SolutionTreeViewModel(_solutionViewAdapter, TreeViewModelBuilder);
            }

            InitializeUiCore(panelController, panelViewModel);
        }

        #endregion

        #region global transaction

        /// <summary>
        /// Holds at most one transaction per document id. Entries are added by
        /// StartGlobalTransaction and disposed and removed by CloseGlobalTransaction, including
        /// when a document closes.
        /// </summary>
        private readonly Dictionary<Guid, RepositoryTransaction> _globalTransactions = new Dictionary<Guid, RepositoryTransaction>();

        /// <summary>
        /// Получить транзакцию на тек. документ
        /// </summary>
        /// <returns></returns>
        public RepositoryTransaction GetGlobalTransaction()
        {
            // An empty id means there is no current document, so there is nothing to look up.
            var documentId = CurrentDocumentId;
            if (documentId == Guid.Empty)
            {
                return null;
            }

            RepositoryTransaction transaction;
            if (!_globalTransactions.TryGetValue(documentId, out transaction))
            {
                transaction = null;
            }

            return transaction;
        }

        /// <summary>
        /// Закрывает глобальную транзакцию блокируя любые записи в БД в обход репозиториев
        /// Требуется закрывать перед командами AutoCAD, чтобы команда не могла записывать в БД напрямую
        /// Глобальная транзакция блокирует прямую запись в БД для тек. документа AutoCAD
        /// </summary>
        public void CloseGlobalTransaction()
        {
            CloseGlobalTransaction(CurrentDocumentId);
        }

        /// <summary>
        /// Closing an id with no open transaction does nothing, so repeated closes are harmless.
        /// </summary>
        private void CloseGlobalTransaction(Guid documentId)
        {
            RepositoryTransaction transaction;
            if (_globalTransactions.TryGetValue(documentId, out transaction))
            {
                transaction.Dispose();
                _globalTransactions.Remove(documentId);
            }
        }


        /// <summary>
        /// Инициализирует глобальную транзакцию блокирующую любые записи в БД в обход репозиториев
        /// </summary>
        public void StartGlobalTransaction()
        {
            var documentId = CurrentDocumentId;
            if (documentId == Guid.Empty)
            {
                return;
            }

            // A second start for the same document keeps the existing transaction instead of
            // opening another one.
            if (_globalTransactions.ContainsKey(documentId))
            {
                return;
            }

            // The global transaction is opened with the Read type.
            _globalTransactions[documentId] = RepositoryTransaction.Begin(TransactionTypes.Read);
        }

        #endregion

        #endregion

        #region события
        public override void OnChangesCompleted()
        {
            // Pending storey moves are applied before the panel refresh, so the refreshed
            // properties already show the objects on their new storeys.
            ProcessFloorPropertyChanged();
            OnUpdateNodeProperties();
            base.OnChangesCompleted();
        }

        public override void OnCommandEnded()
        {
            // Reopens the current document's global transaction once the command has finished.
            base.OnCommandEnded();
            StartGlobalTransaction();
        }

        public override void OnCommandStarted()
        {
            base.OnCommandStarted();
            // The transaction is closed after the base handling and before the command does its
            // work.
            CloseGlobalTransaction();
        }

        protected override void OnDocumentClosed(ArchDocumentEventArgs e)
        {
            // The solution is taken from the closing document itself, not from the cached
            // Solution. That way its temporary IFC database files are removed even when another
            // document is current.
            var solution = FromDocumentSolutionProvider.Provide(e.Document);
            DeleteTempDbFilesOfSourceIfcProjects(solution);

            // Uses the closing document's id, which may differ from CurrentDocumentId.
            CloseGlobalTransaction(e.Document.Id);

            // The cached solution is dropped only when no document is left open.
            if (CurrentDocument == null)
            {
                SetSolution(null);
            }

            base.OnDocumentClosed(e);
        }

        private void DeleteTempDbFilesOfSourceIfcProjects(SolutionNode solution)
        {
            using (var transaction = RepositoryTransaction.BeginWith(solution))
            {
                // If no transaction can be opened on the solution, no files are deleted.
                if (transaction == null) return;
                foreach (ProjectNode project in solution.Projects)
                {
                    var ifcProjectStore = project.IfcProjectStore;
                    if (ifcProjectStore != null)
                    {
                        ifcProjectStore.DeleteTempDbFile();
                    }
                }
            }
        }

        #endregion

        #region решение + репозиторий

        /// <summary>
        /// Every solution change also clears the storey-name caches, because the cached names were
        /// computed from the old solution's buildings.
        /// </summary>
        public void SetSolution(SolutionNode solution)
        {
            _solution = solution;

            ClearStoreyLongNamesCache();
        }

        #region создание решения из кэша (если есть)

        /// <summary>
        /// Each missing level returns null: no project, no architecture root, or no "solution"
        /// child. The cast also yields null when the created node is not a SolutionNode.
        /// </summary>
        public static SolutionNode CreateArchSolutionFromMcProject(McProject mcProject)
        {
            if (mcProject == null)
            {
                return null;
            }
            var rootNodes = mcProject.GetRootNode(McProjectManager.Root_ARCH, false);
            if (rootNodes == null)
            {
                return null;
            }

            var solutionNode = rootNodes.GetChildNode("solution");
            if (solutionNode == null)
            {
                return null;
            }
            var result = McPrjNodeRepository.CreateFrom(solutionNode) as SolutionNode;
            return result;
        }

        #endregion

        #endregion

        #region версии проекта и обновление проекта до текущей версии

        /// <summary>
        /// Static, so the error is shown at most once per solution id for the whole process,
        /// whatever the number of app instances.
        /// </summary>
        private static readonly List<Guid> _solutionsWithVersionErrorShown = new List<Guid>();

        /// <summary>
        /// Номер версии кода для проектов,которые сами определяют свою версию.
        /// </summary>
        public static ArchVersion ProjectCodeVersion = new ArchVersion(4, 0);

        /// <summary>
        /// Upgrade project to current project version
        /// </summary>
        /// <param name="solution"></param>
        public static void UpgradeSolution(SolutionNode solution)
        {
            // Upgrading needs a ReadWrite transaction. If none can be opened, the solution is left
            // unchanged.
            using (var transaction = RepositoryTransaction.BeginWith(solution, TransactionTypes.ReadWrite))
            {
                if (transaction == null) return;
                var ver = solution.Version;

                // A newer major version, such as 5.0 against 4.0, is not upgraded or touched. Only
                // the error message is shown. A higher minor version with the same major, such as
                // 4.1, passes this check and also the next one, so nothing is done.
                if (ver.Major > ProjectCodeVersion.Major)
                {
                    if (!_solutionsWithVersionErrorShown.Contains(solution.Id))
                    {
                        _solutionsWithVersionErrorShown.Add(solution.Id);
                        var msg = string.Format(Resources.UnsupportedProjectVersion_ErrorMessage,
                            solution.Name, solution.Version, McContext.ApplicationName(McContext.AppNameType.Full), ProjectCodeVersion);
                        MessageBox.Show(McContext.MainWindow(), msg, McContext.ApplicationName(McContext.AppNameType.Full), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return;
                }
                // Example: a 2.0 solution is below 4.0, so UpgradeProject runs. There the 3.0 and
                // 4.0 steps apply, and the version is then set to 4.0.
                if (ver < ProjectCodeVersion)
                {
                    UpgradeProject(solution, ProjectCodeVersion);
                }
            }
        }

        private static void UpgradeProject(SolutionNode solution, ArchVersion ProjectCodeVersion)
        {
            // The version is read once, before any step. Each step is chosen from the starting
            // version, not from a version updated in between, and the steps run in ascending
            // order.
            var ver = solution.Version;
            if (ver < new ArchVersion(1, 1))
            {
                UpgradeToVersion_1_1(solution);
            }
            if (ver < new ArchVersion(2, 0))
            {
                UpgradeToVersion_2_0(solution);
            }
            if (ver < new ArchVersion(3, 0))
            {
                UpgradeToVersion_3_0(solution);
            }
            if (ver < new ArchVersion(4, 0))
            {
                UpgradeToVersion_4_0(solution);
            }

            // The version is written only after all needed steps have run. The parameter hides the
            // static field of the same name.
            solution.Version = ProjectCodeVersion;
        }

        private static void UpgradeToVersion_1_1(SolutionNode solution)
        {
            // Passing true gets every descendant node, so the two IFC properties are renamed on
            // all nodes at any depth.
            var nodes = solution.NodeRepository.GetChildren<ArchNodeBase>(true);
            foreach (var node in nodes)
            {
                RenameProperty(node.NodeRepository, "Ifc_Guid", "IfcGlobalId");
                RenameProperty(node.NodeRepository, "IfcEntityLabel", "IfcId");
            }
        }

        private static void UpgradeToVersion_2_0(SolutionNode solution)
        {
            //иерархия зданий'
            var buildings = solution.NodeRepository.GetChildren<ArchNodeBase>(true)
                .Where(n => n.NodeRepository.NodeType == "building");
            foreach (var building in buildings)
            {
                //поднять uстажи из этажных подразделений
                var storeys = building.NodeRepository.GetChildren<ArchNodeBase>(true)
                    .Where(n => n.NodeRepository.NodeType == "storey");
                foreach (var storey in storeys)
                {
                    // Storeys found at any depth under the building are moved directly under it.
                    // This runs before the erase below, so the storeys are no longer inside the
                    // grouping nodes when those are removed.
                    storey.NodeRepository.Move(building.NodeRepository);
                }
                //удалить этажные подразделения
                var storeysNodes = building.NodeRepository.GetChildren<ArchNodeBase>(false)
                    .Where(n => n.NodeRepository.NodeType == "storeys");
                foreach (var storeysNode in storeysNodes)
                {
                    storeysNode.Erase();
                }
            }
        }

        private static void UpgradeToVersion_3_0(SolutionNode solution)
        {
            const string category = "category";

            //1. управление масштабом и поля вывода вр. объектов в разрезы
            var objProperties = new[] { "Scale", "DimScale", "CutAcElements" };

            foreach (var node in solution.NodeRepository.GetChildren<ArchNodeBase>(true))
            {
                foreach (var objProperty in objProperties)
                {
                    // Each listed name is removed from both the object and the project properties
                    // of every node.
                    node.NodeRepository.RemoveObjProperty(objProperty);
                    node.NodeRepository.RemovePrjProperty(objProperty);
                }
            }

            //2. заменить значения строковых параметров везде на числовые
            var styleGroups = solution.NodeRepository.GetChildren<ArchNodeBase>(true)
                .Where(n => n.NodeRepository.NodeType == "style_group");
            foreach (var styleGroup in styleGroups)
            {
                // Only style groups whose category is stored as a string are converted. Categories
                // other than those in the switch leave their styles unchanged.
                var catValue = styleGroup.NodeRepository.GetPrjProperty(category) as string;
                if (catValue != null)
                {
                    var styles = styleGroup.NodeRepository.GetChildren<ArchNodeBase>(true)
                        .Where(n => n.NodeRepository.NodeType == "style");
                    foreach (var style in styles)
                    {
                        var styleRepo = style.NodeRepository;
                        switch (catValue)
                        {
                            case "window":
                            case "door":
                                {
                                    // Example: a window style whose Representation is "Упрощённое"
                                    // becomes 2. A value not in the map stays as it was.
                                    ReplacePropertyValue(styleRepo, "Representation",
                                        new Dictionary<string, int> { { "Полное", 0 }, { "Упрощённое", 2 } });
                                    break;
                                }
                            case "roof":
                            case "slab":
                                {
                                    ReplacePropertyValue(styleRepo, "EdgeType",
                                        new Dictionary<string, int> { { "Вертикальный", 0 }, { "Перпендикулярный", 1 }, { "Задается пользователем", 2 } });
                                    ReplacePropertyValue(styleRepo, "AxisAlignment",
                                        new Dictionary<string, int> { { "Верх", 0 }, { "Центр", 1 }, { "Низ", 2 }, { "Задается пользователем", 3 } });
                                    ReplacePropertyValue(styleRepo, "SlabType",
                                        new Dictionary<string, int> { { "Пол", 0 }, { "Крыша", 1 }, { "Фундамент", 2 } });
                                    break;
                                }
                            case "wall":
                                {
                                    // The wall Type map uses 11 and 12, not numbers starting from
                                    // 0.
                                    ReplacePropertyValue(styleRepo, "Type",
                                        new Dictionary<string, int> { { "Стена", 11 }, { "Перегородка", 12 } });
                                    ReplacePropertyValue(styleRepo, "Segment",
                                        new Dictionary<string, int> { { "Отрезок", 0 }, { "Дуга", 1 } });
                                    ReplacePropertyValue(styleRepo, "Justify",
                                        new Dictionary<string, int>
                                        {
                                            { "Слева", 0 },
                                            { "Центр", 1 },
                                            { "Справа", 2 },
                                            { "Другая", 3 }
                                        }
                                    );
                                    ReplacePropertyValue(styleRepo, "Representation",
                                        new Dictionary<string, int>
                                        {
                                            { "Полное", 0 },
                                            { "Контур", 1 },
                                            { "Упрощённое", 2 }
                                        }
                                    );
                                    break;
                                }
                        }
                    }
                }
            }
        }

        private static void UpgradeToVersion_4_0(SolutionNode solution)
        {
            // Only nodes of these types have their project properties moved under the
            // TempPrjStorage_ prefix.
            var tempStorageNodes = new List<string>()
                {
                    "wall",
                    "window",
                    "door",
                    "space",
                    "zone",
                    "column",
                    "slab",
                    "roof",
                    "axis",
                    "IfcEntity",
                    "pos"
                };

            var skippedPropNames = new List<string>()
                {
                    "IsInitialized",
                    "NeedToInitializeNewObject",
                    "style_id",
                    "pos_id",
                    "show_markers",
                    "IfcId",
                    "IfcGlobalId",
                    "IfcType"
                };

            var nodes = solution.NodeRepository.GetChildren<ArchNodeBase>(true);
            foreach (var node in nodes)
            {
                var nodeRepo = node.NodeRepository;
                if (tempStorageNodes.Contains(nodeRepo.NodeType))
                {
                    // The names are copied into a list first, because renaming removes and adds
                    // properties while the loop is running.
                    var propNames = node.NodeRepository.GetPrjPropertyNames().ToList();
                    foreach (var propName in propNames)
                    {
                        if (!skippedPropNames.Contains(propName))
                        {
                            // Example: on a wall, "Height" becomes "TempPrjStorage_Height".
                            // "IfcId" is in the skip list and "Ifc.Name" has the "Ifc." prefix, so
                            // both keep their names.
                            if (!propName.StartsWith("Ifc."))
                            {
                                RenameProperty(nodeRepo, propName, "TempPrjStorage_" + propName);
                            }
                        }
                    }
                }
            }
        }



        private static void ReplacePropertyValue(IHierarchycalRepository rep, string propertyName, IDictionary<string, int> map)
        {
            // Only string values are replaced. A property that is missing or already numeric gives
            // null and is left alone, so the step can run on values that were converted before.
            var stringValue = rep.GetPrjProperty(propertyName) as string;
            if (stringValue != null)
            {
                int intValue;
                if (map.TryGetValue(stringValue, out intValue))
                {
                    rep.SetPrjProperty(propertyName, intValue);
                }
            }
        }

        private static void RenameProperty(IHierarchycalRepository rep, string oldName, string newName)
        {
            // A null or missing value is not renamed, so a property holding null keeps its old
            // name.
            var value = rep.GetPrjProperty(oldName);
            if (value != null)
            {
                rep.RemovePrjProperty(oldName);
                rep.SetPrjProperty(newName, value);
            }
        }

        #endregion

        /// <summary>
        /// With no solution, the panel's project list is emptied. If a read transaction cannot be
        /// opened, the adapter keeps its previous projects.
        /// </summary>
        public void UpdateProject()
        {
            var solution = Solution;
            if (solution == null)
            {
                _solutionViewAdapter.ClearProjects();
                return;
            }
            using (var transaction = RepositoryTransaction.BeginWith(solution, TransactionTypes.Read))
            {
                if (transaction == null) return;
                _solutionViewAdapter.SetProjects(solution.Projects.OfType<IProjectNode>());
            }
        }

        private AppPanelViewModel _panelVM;

        #region свойства элементов отображения

        #region свойства дерева проекта

        /// <summary>
        /// Does nothing until InitializeUi has stored a panel view model.
        /// </summary>
        public void OnUpdateNodeProperties(IArchNode node)
        {
            if (_panelVM != null)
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

        #endregion

        #endregion

        #endregion

        #region отображение на плане

        #region учет смены этажа на плане

        /// <summary>
        /// Maps an entity id to the storey long name it should move to. A later registration for
        /// the same entity replaces the earlier one, so only the last requested storey is applied.
        /// </summary>
        private readonly Dictionary<Guid, string> _floorPropertyChangedCollector = new Dictionary<Guid, string>();

        public void RegisterFloorPropertyChanged(Guid storeyObjectEntityId, string newStoreyLongName)
        {
            // Entries are only collected here. They are applied in ProcessFloorPropertyChanged
            // when OnChangesCompleted runs.
            _floorPropertyChangedCollector[storeyObjectEntityId] = newStoreyLongName;
        }

        public void UnregisterFloorPropertyChanged(Guid storeyObjectEntityId)
        {
            _floorPropertyChangedCollector.Remove(storeyObjectEntityId);
        }

        private void ProcessFloorPropertyChanged()
        {
            if (_floorPropertyChangedCollector.Count == 0)
            {
                return;
            }
            try
            {
                // All queued moves share one ReadWrite transaction.
                using (var transaction = RepositoryTransaction.Begin(TransactionTypes.ReadWrite))
                {
                    if (transaction == null)
                    {
                        return;
                    }
                    foreach (var item in _floorPropertyChangedCollector)
                    {
                        // Entities that no longer exist, or have no project node or storey object,
                        // are skipped without error.
                        var objEntity = new McObjectId(item.Key).GetObjectOfType<McDbEntity>();
                        try
                        {
                            if (objEntity == null)
                            {
                                continue;
                            }
                            using (var objNode = objEntity.ProjectNode)
                            {
                                if (objNode == null)
                                {
                                    continue;
                                }
                                var objRepository = McPrjNodeRepository.GetFromCashOrCreateActivated(objNode, transaction) as StoreyObjectNode;
                                if (objRepository == null)
                                {
                                    continue;
                                }
                                var newStoreyLongName = item.Value;
                                // The target storey is searched only in the object's own building,
                                // by long name. If several storeys share the name, the first one
                                // is used.
                                var newStorey = objRepository.Building.Storeys.FirstOrDefault(storey => storey.LongName == newStoreyLongName);
                                if (newStorey == null)
                                {
                                    continue;
                                }
                                // An object that is already on the requested storey is left as it
                                // is.
                                if (objRepository.Storey.Id == newStorey.Id)
                                {
                                    continue;
                                }
                                var isOnNewStorey = false;
                                // Each plan of the new storey gets a copy unless it already has an
                                // instance of the object's position. Copies are placed on the
                                // drawing only for plans that are on the drawing.
                                foreach (var newStoreyPlan in newStorey.StoreyPlans)
                                {
                                    var objInstance = objRepository.Position.GetInstanceOn(newStoreyPlan);
                                    isOnNewStorey |= objInstance != null;
                                    if (objInstance == null)
                                    {
                                        var newStoreyObject = objRepository.CopyTo(newStoreyPlan);
                                        if (newStoreyObject != null)
                                        {
                                            isOnNewStorey = true;
                                            if (newStoreyPlan.IsOnDrawing)
                                            {
                                                newStoreyObject.PlaceOnDrawing();
                                            }
                                        }
                                    }
                                }
                                // The original is erased only when the new storey holds a copy or
                                // an instance of the object.
                                if (isOnNewStorey)
                                {
                                    objRepository.Erase();
                                }
                            }
                        }
                        finally
                        {
                            if (objEntity != null)
                            {
                                // Each entity is disposed even when its item is skipped through
                                // continue.
                                objEntity.Dispose();
                            }
                        }
                    }
                }
            }
            finally
            {
                // The collector is emptied in every case, including when no transaction could be
                // opened or an exception was thrown, so queued changes never carry over to the
                // next change cycle.
                _floorPropertyChangedCollector.Clear();
            }
        }

        #endregion

        #region кэширование имён этажей
        /// <summary>
        /// Clears the caches of the application instance returned by ARRoot.App, if there is one.
        /// </summary>
        public static void ClearStoreyLongNamesAppCache()
        {
            var app = ARRoot.App;
            if (app != null)
            {
                app.ClearStoreyLongNamesCache();
            }
        }

        public virtual void ClearStoreyLongNamesCache()
        {
            // Both caches are set to null rather than cleared. The next lookup recreates them.
            _storeyNamesByBuildingId = null;
            _storeyNamesByDbEntityId = null;
        }

        private Dictionary<Guid, List<string>> _storeyNamesByBuildingId;
        private Dictionary<Guid, List<string>> _storeyNamesByDbEntityId;

        /// <summary>
        /// The list is built from the building's storeys in order, without duplicates. Storeys with
        /// long names "1", "1", "2" give ["1", "2"]. The cached list itself is returned, so every
        /// caller for the same building shares one instance. A null building gets a new empty list,
        /// which is not cached.
        /// </summary>
        public List<string> GetStoreyLongNamesOf(BuildingNode building)
        {
            if (building != null)
            {
                List<string> names;
                if (_storeyNamesByBuildingId == null)
                {
                    _storeyNamesByBuildingId = new Dictionary<Guid, List<string>>();
                }
                else if (_storeyNamesByBuildingId.TryGetValue(building.Id, out names))
                {
                    return names;
                }
                names = new List<string>();
                foreach (var item in building.Storeys)
                {
                    var name = item.LongName;
                    if (!names.Contains(name))
                    {
                        names.Add(name);
                    }
                }
                _storeyNamesByBuildingId[building.Id] = names;
                return names;
            }
            return new List<string>();
        }

        public List<string> GetStoreyLongNamesOf(McDbEntity dbEntity, McPrjNode prjNode)
        {
            if (dbEntity != null)
            {
                // This cache is keyed by the database entity's id, not by building. Each entity
                // found gets its own entry that points to the list shared by its building.
                var id = ((McObject)dbEntity).ID.ToGuid();
                List<string> names;
                if (_storeyNamesByDbEntityId == null)
                {
                    _storeyNamesByDbEntityId = new Dictionary<Guid, List<string>>();
                }
                else if (_storeyNamesByDbEntityId.TryGetValue(id, out names))
                {
                    return names;
                }

                StoreyObjectNode objNode;
                // If the project node cannot be opened as a storey object, or it has no building,
                // an empty list is returned and nothing is cached, so the next call tries again.
                using (var transaction = McPrjNodeRepository.TryCreateFrom(prjNode, out objNode))
                {
                    if (transaction != null)
                    {
                        var building = objNode.Building;
                        if (building != null)
                        {
                            names = GetStoreyLongNamesOf(building);
                            _storeyNamesByDbEntityId[id] = names;
                            return names;
                        }
                    }
                }
            }
            return new List<string>();
        }

        #endregion

        #endregion
    }
}
