/*
 * Backs the app panel with a list of solutions, a current solution, a main command and two command
 * collections. Setting CurrentSolution moves a collection-changed handler from the old solution's
 * project collection to the new one. That switch, and any change to the project collection, calls
 * RefreshSelectedItemsCommands. That method fills SelectedItemCommands from the current solution's
 * selection: one selected node gives its context menu, several give the commands all of them
 * share, and if that leaves nothing, the first root node's menu is used. OnUpdateNodeProperties
 * passes a property update on to the selected property set only when its model node has the same
 * Id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;
using Pelvira.Architecture.ViewModels.Commands;

namespace Pelvira.Architecture.ViewModels
{
    /// <summary>
    /// Class to view model for WPF and AppPanelContol
    /// </summary>
    internal class AppPanelViewModel : ViewModelBase
    {
        #region Statics

        /// <summary>
        /// Get full path to PropertyGridStorage directory.
        /// </summary>
        public static string PropertyGridStoragePath
        {
            // The fixed subfolder path is appended to the platform data folder with backslash
            // separators.
            get { return McContext.GetDataPath((McContext.DataPathType)74) + "\\Architecture\\AppPanel\\PropertyGrid"; }
        }

        #endregion // Statics

        #region Public properties

        /// <summary>
        /// Solutions returns this list itself rather than a copy, so changes made through it change
        /// this field.
        /// </summary>
        private readonly List<SolutionTreeViewModel> _solutionVms = new List<SolutionTreeViewModel>();
        /// <summary>
        /// Starts as the shared EmptySolution rather than null, so CurrentSolution is non-null
        /// until null is assigned.
        /// </summary>
        private SolutionTreeViewModel _currentSolution = SolutionTreeViewModel.EmptySolution;

        /// <summary>
        /// The current solution view model
        /// </summary>
        public SolutionTreeViewModel CurrentSolution
        {
            get
            {
                return _currentSolution;
            }
            set
            {
                if (_currentSolution != value)
                {
                    // The old handler is removed before the swap, so changes to the previous
                    // solution's projects no longer rebuild this panel's commands.
                    if (_currentSolution != null)
                    {
                        if (_currentSolution.ProjectCollection != null)
                            _currentSolution.ProjectCollection.CollectionChanged -= Children_CollectionChanged; 
                    }
                    _currentSolution = value;
                    if (_currentSolution != null)
                    {
                        if (_currentSolution.ProjectCollection != null)
                            _currentSolution.ProjectCollection.CollectionChanged += Children_CollectionChanged; 
                    }

                    // Commands are rebuilt before the change notification, so listeners reading
                    // CurrentSolution see matching SelectedItemCommands.
                    RefreshSelectedItemsCommands();

                    NotifyPropertyChanged(() => CurrentSolution);
                }
            }
        }

        private readonly ObservableCollection<ICommandItem> _commands = new ObservableCollection<ICommandItem>();
        /// <summary>
        /// This one instance is cleared and refilled in place, so bindings to SelectedItemCommands
        /// keep seeing the same collection.
        /// </summary>
        private ObservableCollection<ICommandItem> m_SelectedItemsCommands = new ObservableCollection<ICommandItem>();

        private void Children_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RefreshSelectedItemsCommands();
        }

        /// <summary>
        /// Commands related to current solution
        /// </summary>
        public ObservableCollection<ICommandItem> Commands
        {
            get { return _commands; }
        }

        /// <summary>
        /// Commands related to current solution items selection
        /// </summary>
        public ObservableCollection<ICommandItem> SelectedItemCommands
        {
            get
            {
                return m_SelectedItemsCommands;
            }
        }


        /// <summary>
        /// read-only collection of all solution view models
        /// </summary>
        public List<SolutionTreeViewModel> Solutions
        {
            get { return _solutionVms; }
        }

        /// <summary>
        /// Main command of the panel
        /// </summary>
        public ICommand MainCommand { get; set; }

        #region SelectedItem

        private ArchTreeNodeViewModel m_SelectedItem;

        /// <summary>
        /// Currently selected item
        /// </summary>
        public ArchTreeNodeViewModel SelectedItem
        {
            get
            {
                return m_SelectedItem;
            }
            set
            {
                if (m_SelectedItem != value)
                {
                    m_SelectedItem = value;
                    NotifyPropertyChanged(() => SelectedItem);
                }
            }
        }
        #endregion // SelectedItem

        #endregion // Public properties

        #region Public methods

        /// <summary>
        /// Listens Application's events.
        /// </summary>
        /// <param name="node">initialiazing node</param>
        public void OnUpdateNodeProperties(StoreyObjectNode node)
        {
            var current = SelectedItem as PropertySetViewModel;
            // The call is ignored unless the selected item is a property set backed by a model
            // node whose Id equals node.Id.
            if (node == null
                || current == null
                || current.ArchObject == null
                || current.ArchObject.Id != node.Id)
                return;
            current.OnUpdateProperties();
        }


        /// <summary>
        /// Refreshes commands related to the current selection
        /// </summary>
        public void RefreshSelectedItemsCommands()
        {
            // Cleared first, so a null current solution leaves the collection empty.
            m_SelectedItemsCommands.Clear();
            if (_currentSolution != null)
            {
                var list = new List<ICommandItem>();
                ArchTreeNodeViewModel[] selItems = _currentSolution.SelectedItems
                    .OfType<ArchTreeNodeViewModel>()
                    .ToArray();
                // For example, one selected node gives its whole context menu. Three selected
                // nodes give only the multi-target commands that all three share.
                if (selItems.Length==1 ) { 
                    list.AddRange(selItems.Single().ContextMenu);
                }else if(selItems.Length> 1)
                {
                    list.AddRange(GetCommonCommands(selItems));
                }
                
                // The fallback also applies when several nodes are selected but share no command.
                // If the solution has no items, FirstOrDefault gives null and the list stays
                // empty.
                if (list.Count==0)
                {
                    var item = _currentSolution.Items.FirstOrDefault() as ArchTreeNodeViewModel;
                    if (item != null)
                        list.AddRange(item.ContextMenu);
                }

                foreach (var item in list) {
                    m_SelectedItemsCommands.Add(item);
                }
           }
        }

        /// <summary>
        /// Candidates are the MultiTargetCommandBase instances in the first node's menu. Each one
        /// is kept only if every selected node's menu holds a command of exactly the same runtime
        /// type, so a subclass does not match. Example: the first node offers Delete and Rename,
        /// the second offers only Delete, so only the first node's Delete instance is returned.
        /// </summary>
        private IEnumerable<ICommandItem> GetCommonCommands(ArchTreeNodeViewModel[] selectedItems)
        {
            if (selectedItems.Length==0 )
                return Enumerable.Empty<ICommandItem>();
            var ret = new List<ICommandItem>();
            MultiTargetCommandBase[] commands = selectedItems.First().ContextMenu
                .OfType<MultiTargetCommandBase>()
                .ToArray();

            foreach (var item in commands) {
                var isOk = true;
                var typeToTest = item.GetType();
                foreach (var tv in selectedItems) {
                    var commandsOfTv = tv.ContextMenu
                        .Select(c =>  c?.GetType() )
                        .ToArray();
                    if (!commandsOfTv.Contains(typeToTest))
                    {
                        isOk = false;
                        break;
                    }
                }
                if (isOk)
                    ret.Add(item);
            }

            return ret;
        }


        #endregion
    }
}
