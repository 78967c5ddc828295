/*
 * Keeps one IFC solution tree per open document, keyed by document id, and keeps it in step with
 * document events and the IFC panel's view models. InitializeIfcUi links the solution map to the
 * panel's Solutions collection through a converter. Document activation builds a solution the
 * first time a document is seen and selects the matching view model. IfcView3D loads a model into
 * the current document, deletes older project nodes from the same file name, and raises the
 * executed event. Object create, delete and change events are passed on to the affected document's
 * solution.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture;
using Pelvira.Architecture.Ifc;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.ViewModels;
using Pelvira.Ifc.IfcViewer.Tools;
using Pelvira.Ifc.IfcViewer.ViewModels;
using Pelvira.Ifc.IfcViewer.ViewModels.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common.Geometry;

namespace Pelvira.Ifc.IfcViewer
{
    internal class IfcViewerApp
      : AppBase, IIfcViewerApp
    {
        /// <summary>
        /// Defaults on first read to McCommandExecutorBase; set it before InitializeIfcUi, because
        /// the tree view model builder copies the executor value at that point.
        /// </summary>
        private IPlatformCommandExecutorBase _commandExecutor;
        private ConvertingCollectionObserver<IObservableSolutionNode, SolutionTreeViewModel> _ifcSolutionModelToViweModelSynchronizer;
        private AppPanelViewModel _ifcPanelViewModel;

        /// <summary>
        /// Document id to solution; CurrentIfcSolution and every event handler find a document's
        /// solution through this map.
        /// </summary>
        private readonly ObservableDictionaryContainer<Guid, IObservableSolutionNode> _docIdToIfcSolutionMap =
          new ObservableDictionaryContainer<Guid, IObservableSolutionNode>();

        private IDialogManager _dialogManager;

        public IfcViewerApp()
        {
            IfcProjectFromDocumentProvider = new DocumentIfcProjectProvider();
        }

        // IIfcViewerApp
        public ObservableDictionaryContainer<Guid, IObservableSolutionNode> IfcSolutions
        {
            get { return _docIdToIfcSolutionMap; }
        }

        /// <summary>
        /// Null when there is no current document or when its id has not been put into the map yet.
        /// </summary>
        public IObservableSolutionNode CurrentIfcSolution
        {
            get
            {
                var doc = CurrentDocument;
                if (doc != null)
                    return IfcSolutions.GetItemBy(doc.Id);
                return null;
            }
        }

        public IFactory<IMcIfcEntity> McIfcEntityFactory { get; set; }

        public Pelvira.Architecture.IConverter<IContainer, IObservableSolutionNode> IfcProjectFromDocumentProvider { get; set; }

        /// <summary>
        /// When set, replaces the provider passed to IfcView3D on every call.
        /// </summary>
        public IIfcModelProvider IfcView3dModelProvider { get; set; }

        public IPlatformCommandExecutorBase CommandExecutor
        {
            get { return _commandExecutor ?? (_commandExecutor = new McCommandExecutorBase()); }
            set { _commandExecutor = value; }
        }

        public IDialogManager DialogManager
        {
            get { return _dialogManager ?? (_dialogManager = Pelvira.Architecture.ViewModels.DialogManager.Instance); }

            set { _dialogManager = value; }
        }

        public void InitializeIfcUi(IAppPanelController ifcPanelController, AppPanelViewModel ifcPanelViewModel)
        {
            _ifcPanelViewModel = ifcPanelViewModel;
            // With a null view model no synchronizer is created; OnDocumentActivated then builds
            // no solutions either, since it also needs the view model.
            if (ifcPanelViewModel != null)
            {
                _ifcSolutionModelToViweModelSynchronizer = new ConvertingCollectionObserver<IObservableSolutionNode, SolutionTreeViewModel>();
                // Each solution added to or removed from IfcSolutions.Items is mirrored in
                // ifcPanelViewModel.Solutions as a converted SolutionTreeViewModel.
                _ifcSolutionModelToViweModelSynchronizer.SetupSyncronization(
                    IfcSolutions.Items,
                    ifcPanelViewModel.Solutions,
                    new SolutionToViewModelConverter(new IfcProjectTreeViewModelBuilder() { CommandExecutor = CommandExecutor }));

            }
            InitializeUiCore(ifcPanelController, ifcPanelViewModel);
        }

        public virtual IMcIfcEntity IfcView3D(IIfcModelProvider ifcModelProvider, IProgressListener progressListener, bool bDisposeOfModel)
        {
            IMcIfcEntity viewedIfcEntity = null;
            var ifcViewer = new Pelvira.Architecture.Ifc.IfcViewer
            {
                IfcModelProvider = IfcView3dModelProvider != null ? IfcView3dModelProvider : ifcModelProvider,
                McIfcEntityFactory = McIfcEntityFactory,
                McObjectContainer = CurrentDocument,
                DisposeOfModel = bDisposeOfModel
            };

            var currentSolution = CurrentIfcSolution;
            // Without a current solution nothing is viewed and null is returned.
            if (currentSolution == null)
                return null;
            // ToList snapshots the projects before View runs, so only projects that already
            // existed can count as duplicates, and the newly viewed one is never deleted by the
            // loop below.
            var ifcProjectNodes = currentSolution.Projects.OfType<IfcProjectNode>().ToList();

            try
            {
                ifcViewer.ProgressListener = progressListener;
                viewedIfcEntity = ifcViewer.View();
                string viewedIfcProjectFileName = null;
                if (viewedIfcEntity != null)
                {
                    // A temporary node wraps the new entity only to read its IfcFileName; it is
                    // not added to any solution.
                    var ifcProjectNode = new IfcProjectNode(viewedIfcEntity, null);
                    viewedIfcProjectFileName = ifcProjectNode.IfcFileName;
                }

                if (viewedIfcProjectFileName != null)
                {
                    // Example: an earlier project from "House.ifc" and a new one from "house.IFC"
                    // match case-insensitively, so the earlier project is deleted, each match
                    // through its own DeleteIfcEntity command run.
                    var ifcProjectNodesToRemove = ifcProjectNodes.Where(prjNode => String.Equals(prjNode.IfcFileName, viewedIfcProjectFileName, StringComparison.OrdinalIgnoreCase));
                    foreach (var doubleProjectNode in ifcProjectNodesToRemove)
                        ExecuteCommandDeleteIfcEntity(doubleProjectNode.IfcObject);

                    Viewer.OnExecuted(this, new IfcView3dExecutedEventArgs(viewedIfcProjectFileName, viewedIfcEntity as McIfcEntity));
                }
            }
            catch(Exception ex)
            {
                // Errors are logged and swallowed; the entity is still returned if View produced
                // one, even when a later deletion failed.
                McContext.DebugOutputMessage(ex);
            }
            finally
            {
                // The viewer drops the caller's listener on every path; the caller disposes that
                // listener afterwards.
                ifcViewer.ProgressListener = null;
            }

            return viewedIfcEntity;
        }

        public void ExecuteCommandIfcView3D()
		{
            CommandExecutor.ExecuteCommand("IfcView3D", true);
        }

        /// <summary>
        /// Goes through the command executor by command name; DeleteIfcEntity below calls the
        /// command method directly instead. Both pass the entity through the static property and
        /// ignore null.
        /// </summary>
        public virtual void ExecuteCommandDeleteIfcEntity(IMcIfcEntity mcIfcEntity)
        {
            if (mcIfcEntity != null)
            {
                IfcViewerCommands.IfcEntityToDelete = mcIfcEntity;
                CommandExecutor.ExecuteCommand("DeleteIfcEntity", false);
            }
        }

        public virtual void DeleteIfcEntity(IMcIfcEntity mcIfcEntity)
        {
            if (mcIfcEntity != null)
            {
                IfcViewerCommands.IfcEntityToDelete = mcIfcEntity;
                IfcViewerCommands.DeleteIfcEntity();
            }
        }

        // AppBase
        protected override void OnDocumentClosed(ContainerEventArgs e)
        {
            // When no document is current, the panel shows the empty solution; the closed
            // document's solution is removed from the map in either case.
            if (CurrentDocument == null && _ifcPanelViewModel != null)
            {
                // no opened documents
                _ifcPanelViewModel.CurrentSolution = SolutionTreeViewModel.EmptySolution;
            }
            IfcSolutions.Remove(e.Document.Id);
            base.OnDocumentClosed(e);
        }

        protected override void OnDocumentActivated(ContainerEventArgs e)
        {
            if (_ifcPanelViewModel != null)
            {
                var doc = e.Document;
                if (doc != null)
                {
                    var ifcSolution = IfcSolutions.GetItemBy(doc.Id);
                    if (ifcSolution == null)
                    {
                        ifcSolution = IfcProjectFromDocumentProvider.Convert(doc);
                        IfcSolutions.Set(ifcSolution, doc.Id);
                    }

                    // A solution added through Set should already have a view model from the
                    // synchronizer; the lookup compares each view model's Solution with it.
                    var vm = _ifcPanelViewModel.Solutions.FirstOrDefault(vm2 => Equals(vm2.Solution, ifcSolution));

                    // use empty solution when we failed to map the _docIdToIfcSolutionMap[docId]
                    // otherwise new changes in model are not applied to the solution
                    if (vm == null) vm = SolutionTreeViewModel.EmptySolution;

                    _ifcPanelViewModel.CurrentSolution = vm;
                }
            }
            base.OnDocumentActivated(e);
        }

        /// <summary>
        /// AppBase event handler to process delete event
        /// </summary>
        public override void OnObjectsDeleted(IContainer document, IEnumerable<Guid> ids)
        {
            // The base handler runs first, then the ids are removed from the document's solution;
            // documents without a solution are skipped.
            base.OnObjectsDeleted(document, ids);

            if (document != null)
            {
                // find and delete
                var ifcSolution = IfcSolutions.GetItemBy(document.Id);
                if (ifcSolution != null)
                {
                    ifcSolution.RemoveObjects(ids);
                }
            }
        }

        /// <summary>
        /// AppBase event handler to process add event
        /// </summary>
        public override void OnObjectsCreated(IContainer document, IEnumerable<Guid> ids)
        {
            // Same order as the delete handler: base first, then the new ids are added to the
            // document's solution.
            base.OnObjectsCreated(document, ids);
            if (document != null)
            {
                // find and add
                var ifcSolution = IfcSolutions.GetItemBy(document.Id);
                if (ifcSolution != null)
                {
                    ifcSolution.AddObjects(document, ids);
                }
            }
        }

        /// <summary>
        /// ChangesCompleted event handler to process deferred delete and update transactions
        /// </summary>
        public override void OnChangesCompleted(IContainer document, McObjectId[] ids)
        {
            if (document != null)
            {
                // find and update
                var ifcSolution = IfcSolutions.GetItemBy(document.Id);
                if (ifcSolution != null)
                {
                    // Changed ids are applied to the document's solution before the panel refresh
                    // below.
                    ifcSolution.UpdateObjects(ids);
                }
            }

            // The panel refresh runs after every batch of changes, even when the document has no
            // solution.
            if (_ifcPanelViewModel != null)
            {
                // update all observers
                _ifcPanelViewModel.OnUpdateNodeProperties();
            }
            
            base.OnChangesCompleted(document, ids);
        }
	}
}
