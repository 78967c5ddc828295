/*
 * Loads the architecture solution stored under the ARCH root of the host project, brings older
 * solutions up to ProjectCodeVersion through a chain of property and tree rewrites, and publishes
 * its projects to a view adapter that the UI tree reads. SetSolution is the single point where a
 * solution is applied: it runs the version check and any upgrade in a read-write transaction, then
 * lists projects in a separate read transaction. Alongside that, it keeps at most one open read
 * transaction per document id. When a document closes, it deletes the temporary IFC database files
 * of that document's solution before closing the document's transaction.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Projects;

using Pelvira.Architecture.Models;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.ViewModels;
using Pelvira.Architecture.Properties;


namespace Pelvira.Architecture
{
	internal class ArchApp : ArchAppBase
	{
        public ArchApp()
        {
            FilePersister = new McFilePersister();
        }

        public IFilePersister FilePersister { get; set; }

        /// <summary>
        /// Version stamped on every solution upgraded here; SetSolution refuses solutions whose
        /// major number is higher than this one's.
        /// </summary>
        public static ArchVersion ProjectCodeVersion = new ArchVersion(4, 0);

        public SolutionNode Solution
		{
			get
			{
				// Loaded lazily on first read: the first access goes through SetSolution, so the
				// version check, any upgrade and the filling of the view adapter all happen before
				// the solution is returned. CreateArchSolutionFromMcProject yields null when the
				// project or its nodes are missing, and that null is passed to SetSolution as is.
				if (_solution == null)
				{
					var mcProject = McProjectManager.GetProject(McProjectManager.Root_ARCH);
					var solution = CreateArchSolutionFromMcProject(mcProject);

					SetSolution(solution);
				}

				return _solution;
			}
		}

		public IProjectTreeViewModelBuilder TreeViewModelBuilder
		{
			get
			{
				// Created on first access with the EntityTypeNameProvider current at that moment;
				// assigning a different provider later does not reach an already built builder.
				return _treeViewModelBuilder ?? (_treeViewModelBuilder = new McArchProjectTreeViewModelBuilder(EntityTypeNameProvider));
			}
		}

		public IFromDocumentSolutionProvider FromDocumentSolutionProvider
		{
			get
			{
				// A default provider is created on first read unless the setter has already
				// supplied one.
				return _fromDocumentSolutionProvider ?? (_fromDocumentSolutionProvider = new FromMcDocumentSolutionProvider());
			}
			set
			{
				_fromDocumentSolutionProvider = value;
			}
		}

        public void SetSolution(SolutionNode solution)
        {
            // The field is assigned and the view emptied before any check, so a solution refused
            // below still becomes the current one but shows no projects.
            _solution = solution;
            _solutionViewAdapter.ClearProjects();

            using (var t = RepositoryTransaction.BeginWith(solution, TransactionTypes.ReadWrite))
            {
                // BeginWith may return null; in that case the version check and the upgrade are
                // skipped entirely.
                if (t != null)
                {
                    var ver = solution.Version;
                    // Only the major number decides refusal: with code version 4.0, a 5.0 solution
                    // is refused, while a 4.x solution passes this check.
                    if (ver.Major > ProjectCodeVersion.Major)
                    {
                        // The id list is static, so each solution's error box appears once per
                        // process even when SetSolution runs repeatedly, for example from
                        // UpdateProject.
                        if (!_solutionsWithVersionErrorShown.Contains(solution.Id))
                        {
                            _solutionsWithVersionErrorShown.Add(solution.Id);
                            var msg = string.Format(Pelvira.Architecture.Properties.Resources.UnsupportedProjectVersion_ErrorMessage,
                                solution.Name, solution.Version, McContext.ApplicationName(McContext.AppNameType.Russian), ProjectCodeVersion);
                            MessageBox.Show(McContext.MainWindow(), msg, McContext.ApplicationName(McContext.AppNameType.Russian),
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        // Returning here skips the second transaction, which leaves the view
                        // adapter empty for a refused solution.
                        return;
                    }
                    // Older solutions are rewritten inside this read-write transaction, before the
                    // projects are read below.
                    if (ver < ProjectCodeVersion)
                        UpgradeProject(solution, ProjectCodeVersion);
                }
            }

            // A separate read transaction publishes the projects; only nodes implementing
            // IProjectNode reach the adapter.
            using (var t = RepositoryTransaction.BeginWith(solution, TransactionTypes.Read))
            {
                if (t != null)
                    _solutionViewAdapter.AddProjects(solution.Projects.OfType<IProjectNode>());
            }
        }
        
        #region Апгрейд свойств проекта
        /// <summary>
        /// Each step is gated on the version read before any step runs, so the steps chain in
        /// ascending order: a 2.5 solution runs the 3.0 and 4.0 steps, and a 1.0 solution runs all
        /// four. The version is stamped only after all steps, using the parameter, which shadows
        /// the static field of the same name.
        /// </summary>
        private void UpgradeProject(SolutionNode solution, ArchVersion ProjectCodeVersion)
        {
            ArchVersion oldVersion = solution.Version;
            if (oldVersion < new ArchVersion(1, 1))
                UpgradeToVersion_1_1(solution);

            if (oldVersion < new ArchVersion(2, 0))
                UpgradeToVersion_2_0(solution);

            if (oldVersion < new ArchVersion(3, 0))
                UpgradeToVersion_3_0(solution);

            if (oldVersion < new ArchVersion(4, 0))
                UpgradeToVersion_4_0(solution);

            solution.Version = ProjectCodeVersion;
        }


        /// <summary>
        /// Renames two IFC project properties on each node GetChildren returns; nodes without the
        /// old name are left alone by RenameProperty.
        /// </summary>
        private void UpgradeToVersion_1_1(SolutionNode solution)
        {
            var nodes = solution.NodeRepository.GetChildren<ArchNodeBase>(true);

            foreach (var node in nodes)
            {
                this.RenameProperty(node.NodeRepository, "Ifc_Guid", "IfcGlobalId");
                this.RenameProperty(node.NodeRepository, "IfcEntityLabel", "IfcId");
            }
        }

        private void UpgradeToVersion_2_0(SolutionNode solution)
        {
			// Every storey returned for a building is first moved to sit directly under that
			// building. Only afterwards are the building's children of type "storeys", fetched
			// with the flag false, erased.
			IEnumerable<ArchNodeBase> buildings = solution.NodeRepository.GetChildren<ArchNodeBase>(true).Where(n => n.NodeRepository.NodeType == "building");
			foreach (ArchNodeBase building in buildings)
			{
				IEnumerable<ArchNodeBase> storeys = building.NodeRepository.GetChildren<ArchNodeBase>(true).Where(n => n.NodeRepository.NodeType == "storey");
				foreach (ArchNodeBase storey in storeys)
				{
					storey.NodeRepository.Move(building.NodeRepository);
				}

				IEnumerable<ArchNodeBase> megastoreys = building.NodeRepository.GetChildren<ArchNodeBase>(false).Where(n => n.NodeRepository.NodeType == "storeys");
				foreach (ArchNodeBase megastorey in megastoreys)
				{
					megastorey.Erase();
				}
			}
        }

        private void UpgradeToVersion_3_0(SolutionNode solution)
        {
            foreach (var node in solution.NodeRepository.GetChildren<ArchNodeBase>(true))
            {
                // Scale, DimScale and CutAcElements are dropped from both the object and the
                // project property sets of every node.
                node.NodeRepository.RemoveObjProperty("Scale");
                node.NodeRepository.RemovePrjProperty("Scale");

                node.NodeRepository.RemoveObjProperty("DimScale");
                node.NodeRepository.RemovePrjProperty("DimScale");

                node.NodeRepository.RemoveObjProperty("CutAcElements");
                node.NodeRepository.RemovePrjProperty("CutAcElements");
            }

            var styleGroups = solution.NodeRepository.GetChildren<ArchNodeBase>(true).Where(n => n.NodeRepository.NodeType == "style_group");
            foreach (var gr in styleGroups)
            {
                // Style groups without a string category are skipped. The category decides which
                // properties of the group's styles are converted from stored text to integer
                // codes.
                var cat = gr.NodeRepository.GetPrjProperty("category") as string;
                if (cat != null)
                {
                    var styles = gr.NodeRepository.GetChildren<ArchNodeBase>(true).Where(n => n.NodeRepository.NodeType == "style");
                    foreach (ArchNodeBase st in styles)
                    {
                        var rep = st.NodeRepository;
                        // Categories other than those listed fall through unchanged. For example,
                        // a wall style whose Justify is "Центр" ends with Justify 1, and a window
                        // style whose Representation is "Упрощённое" ends with 2.
                        switch (cat)
                        {
                            case "door":
                            case "window":
                                this.ReplacePropertyValue(rep, "Representation", new Dictionary<string, int>
                                {
                                    {"Полное", 0},
                                    {"Упрощённое", 2},
                                });
                                break;

                            case "wall":
                                this.ReplacePropertyValue(rep, "Type", new Dictionary<string, int>
                                {
                                    {"Стена", 11},
                                    {"Перегородка", 12},
                                });
                                this.ReplacePropertyValue(rep, "Segment", new Dictionary<string, int>
                                {
                                    {"Отрезок", 0},
                                    {"Дуга", 1},
                                });
                                this.ReplacePropertyValue(rep, "Justify", new Dictionary<string, int>
                                {
                                    {"Слева", 0},
                                    {"Центр", 1},
                                    {"Справа", 2},
                                    {"Другая", 3},
                                });
                                this.ReplacePropertyValue(rep, "Representation", new Dictionary<string, int>
                                {
                                    {"Полное", 0},
                                    {"Контур", 1},
                                    {"Упрощённое", 2},
                                });
                                break;

                            case "slab":
                            case "roof":
                                this.ReplacePropertyValue(rep, "EdgeType", new Dictionary<string, int>
                                {
                                    {"Вертикальный", 0},
                                    {"Перпендикулярный", 1},
                                    {"Задается пользователем", 2},
                                });
                                this.ReplacePropertyValue(rep, "AxisAlignment", new Dictionary<string, int>
                                {
                                    { "Верх", 0},
                                    { "Центр", 1},
                                    { "Низ", 2},
                                    { "Задается пользователем", 3},
                                });
                                this.ReplacePropertyValue(rep, "SlabType", new Dictionary<string, int>
                                {
                                    {"Пол", 0},
                                    {"Крыша", 1},
                                    {"Фундамент", 2},
                                });
                                break;
                        }

                    }
                }
            }
        }

        private void UpgradeToVersion_4_0(SolutionNode solution)
        {
            // Only nodes of these types have their project properties sorted below; nodes of any
            // other type are not touched.
            var knownNodeTypes = new List<string>()
            {
                // тип узла проекта
                "wall", "window", "door", "space", "zone", "column", "slab", "roof", "axis", "IfcEntity",
                // вариант позиции
                "pos"
            };

            // Project property names kept as they are, including IfcId and IfcGlobalId, which are
            // the names the 1.1 step produces.
            var knownProps = new List<string>()
            {
                // свойства узла
                "IsInitialized", "NeedToInitializeNewObject",
                // id стиля 
                "style_id",
                // id варианта позиции
                "pos_id",
                // видимость маркеров
                "show_markers",
                // параметры объекта ifc
                "IfcId", "IfcGlobalId", "IfcType"
            };

            foreach (ArchNodeBase node in solution.NodeRepository.GetChildren<ArchNodeBase>(true))
            {
                IHierarchycalRepository rep = node.NodeRepository;

                if (knownNodeTypes.Contains(rep.NodeType))
                {
                    // The names are copied into a list first, because renaming removes and adds
                    // properties while the loop runs.
                    List<string> names = node.NodeRepository.GetPrjPropertyNames().ToList();
                    foreach (var name in names)
                    {
                        // Every other name moves under a TempPrjStorage_ prefix: on a wall,
                        // "Height" would become "TempPrjStorage_Height", while "style_id" and
                        // "Ifc.Name" keep their names.
                        if (!knownProps.Contains(name) && !name.StartsWith("Ifc."))
                            this.RenameProperty(rep, name, "TempPrjStorage_" + name);
                    }
                }
            }
        }

        /// <summary>
        /// Only a string value found in the map is replaced. A missing property, a non-string value
        /// or unlisted text stays as it is, so running the conversion again on an already converted
        /// node changes nothing.
        /// </summary>
        private void ReplacePropertyValue(IHierarchycalRepository rep, string propertyName, IDictionary<string, int> map)
        {
            var val = rep.GetPrjProperty(propertyName) as string;
            int intVal;
            if ((val != null) && (map.TryGetValue(val, out intVal)))
                rep.SetPrjProperty(propertyName, intVal);
        }

        /// <summary>
        /// A null value counts as absent and nothing happens; otherwise the old name is removed
        /// before the value is stored under the new name.
        /// </summary>
        private void RenameProperty(IHierarchycalRepository rep, string oldName, string newName)
        {
            var val = rep.GetPrjProperty(oldName);
            if (val != null)
            {
                rep.RemovePrjProperty(oldName);
                rep.SetPrjProperty(newName, val);
            }
        }
        #endregion

        public void UpdateProject()
		{
			// Reapplies the current solution, which rebuilds the adapter's project list and
			// repeats the version check. On the very first access, the Solution getter has already
			// applied the solution once before this call applies it again.
			this.SetSolution(this.Solution);
		}

		public void InitializeUi(IAppPanelController panelController, AppPanelViewModel panelViewModel)
		{
			// The panel view model is kept for OnUpdateNodeProperties, and the tree view model is
			// built over the same adapter that SetSolution clears and refills.
			_panelVM = panelViewModel;
			if (panelViewModel != null)
				panelViewModel.CurrentSolution = new SolutionTreeViewModel(_solutionViewAdapter, this.TreeViewModelBuilder);

			this.InitializeUiCore(panelController, panelViewModel);
		}

        /// <summary>
        /// Возвращает транзакцию текущего документа
        /// </summary>
        /// <returns></returns>
        public RepositoryTransaction GetGlobalTransaction()
        {
            // Returns null both when no document is current and when no transaction has been
            // started for the current document.
            var docId = CurrentDocumentId;
            if (docId == Guid.Empty)
                return null;

            RepositoryTransaction t;
            if (_globalTransactions.TryGetValue(docId, out t))
                return t;

            return null;
        }

        /// <summary>
        /// Закрывает транзакцию текущего документа, сохраняя в ней данные
        /// </summary>
        public void CloseGlobalTransaction()
        {
            CloseGlobalTransaction(CurrentDocumentId);
        }
        
        /// <summary>
        /// Запускает транзакцию на чтение проекта текущего документа
        /// </summary>
        public void StartGlobalTransaction()
        {
            var docId = CurrentDocumentId;
            if (docId == Guid.Empty)
                return;

            // A second start for the same document keeps the existing transaction, so starts do
            // not stack and one close ends it.
            if (_globalTransactions.ContainsKey(docId))
                return;

            // Keyed by document id, so each open document can hold its own read transaction until
            // it is closed.
            _globalTransactions[docId] = RepositoryTransaction.Begin(TransactionTypes.Read);
        }

        public virtual void OnObjectsDeleted(IContainer document, IEnumerable<Guid> ids)
        {
        }

        public virtual void OnObjectsCreated(IContainer document, IEnumerable<Guid> ids)
        {
        }

        protected override void OnDocumentClosed(ArchDocumentEventArgs e)
        {
            var doc = e.Document;

            // The closed document's solution is resolved through the provider rather than from
            // _solution, so cleanup targets the closed document even when it is not the current
            // one.
            var projectSource = FromDocumentSolutionProvider.Provide(doc);
            this.DeleteTempDbFilesOfSourceIfcProjects(projectSource);

            // Closes by the closed document's id, because CloseDocument has already cleared the
            // current document when the current one closes; the base event is raised only after
            // this cleanup.
            this.CloseGlobalTransaction(doc.Id);
            base.OnDocumentClosed(e);
        }

        /// <summary>
        /// Walks from the ARCH root to its "solution" child and returns null as soon as any link is
        /// missing; the result is also null when the created repository is not a SolutionNode.
        /// </summary>
        public static SolutionNode CreateArchSolutionFromMcProject(McProject mcProject)
        {
            if (mcProject == null)
                return null;

            var rootNode = mcProject.GetRootNode(McProjectManager.Root_ARCH, false);
            if (rootNode == null)
                return null;

            // для совместимости с 1.0 внутри раздела идёт узел <solution> 
            var solutionNode = rootNode.GetChildNode("solution");
            if (solutionNode == null)
                return null;

            return McPrjNodeRepository.CreateFrom(solutionNode) as SolutionNode;
        }

        private void CloseGlobalTransaction(Guid documentId)
        {
            RepositoryTransaction t;
            if (_globalTransactions.TryGetValue(documentId, out t))
            {
                // The transaction is disposed before its entry is removed; an id with no entry is
                // ignored.
                t.Dispose();
                _globalTransactions.Remove(documentId);
            }
        }

        private void DeleteTempDbFilesOfSourceIfcProjects(SolutionNode solution)
        {
            // Opened with the default transaction type; when BeginWith yields null, no file is
            // deleted. Projects without an IFC store are skipped.
            using (var t = RepositoryTransaction.BeginWith(solution))
            {
                if (t != null)
                {
                    foreach (ProjectNode project in solution.Projects)
                    {
                        IfcProjectStoreNode source = project.IfcProjectStore;
                        if (source != null)
                            source.DeleteTempDbFile();

                    }
                }
            }
        }

        public void OnUpdateNodeProperties(StoreyObjectNode node)
        {
            // Forwards to the panel only after InitializeUi has stored a non-null view model.
            if (_panelVM != null)
                _panelVM.OnUpdateNodeProperties(node);
        }

        /// <summary>
        /// Long-lived collection shared with the tree view model; SetSolution clears and refills it
        /// instead of replacing it.
        /// </summary>
        private readonly ProjectCollectionNode _solutionViewAdapter = new ProjectCollectionNode();
        private SolutionNode _solution;
        private IProjectTreeViewModelBuilder _treeViewModelBuilder;
        private IFromDocumentSolutionProvider _fromDocumentSolutionProvider;

        private readonly Dictionary<Guid, RepositoryTransaction> _globalTransactions = new Dictionary<Guid, RepositoryTransaction>();
        private AppPanelViewModel _panelVM;

        private static readonly List<Guid> _solutionsWithVersionErrorShown = new List<Guid>();
    }
}
