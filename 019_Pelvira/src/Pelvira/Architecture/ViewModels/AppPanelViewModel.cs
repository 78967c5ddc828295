/*
 * A view model for the application panel. It holds the loaded solutions, the current solution, the
 * selected tree node and two command lists. Whenever the current solution changes, or the solution
 * node under it raises CollectionChanged, RefreshSelectedItemsCommands rebuilds
 * SelectedItemCommands. The rebuild starts from the panel-wide Commands and adds commands chosen
 * from the current selection. OnUpdateNodeProperties lets callers push a property refresh to the
 * selected node.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Architecture.ViewModels
{
    class AppPanelViewModel : ViewModelBase
    {
        private readonly List<SolutionTreeViewModel> _solutionVms = new List<SolutionTreeViewModel>();

        /// <summary>
        /// The field starts at EmptySolution rather than null.
        /// </summary>
        private SolutionTreeViewModel _currentSolution = SolutionTreeViewModel.EmptySolution;

        /// <summary>
        /// The property grid's storage location is built by appending a fixed subkey to the
        /// application's registry data path.
        /// </summary>
        public static string PropertyGridStoragePath => McContext.GetDataPath(McContext.DataPathType.DATA_REG_PATH) + @"\Architecture\AppPanel\PropertyGrid";

        public SolutionTreeViewModel CurrentSolution
        {
            // The getter returns LazyLoad's result on the stored solution, while the setter
            // compares against the stored field.
            get => _currentSolution.LazyLoad();
            set
            {
                if (_currentSolution != value)
                {
                    // The handler is detached from the outgoing solution node before the swap, so
                    // changes to the old solution no longer trigger a refresh. The solution node
                    // may be null.
                    if (_currentSolution is object)
                    {
                        var solution = _currentSolution.Solution;
                        if (null != solution)
                        {
                            solution.CollectionChanged -= Children_CollectionChanged;
                        }
                    }
                    _currentSolution = value;
                    if (_currentSolution is object)
                    {
                        var solution = _currentSolution.Solution;
                        if (null != solution)
                        {
                            solution.CollectionChanged += Children_CollectionChanged;
                        }

                    }
                    // Commands are rebuilt before the property change is announced, so listeners
                    // already see the new command list.
                    RefreshSelectedItemsCommands();
                    base.NotifyPropertyChanged(() => CurrentSolution);
                }
            }
        }

        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshSelectedItemsCommands();
        }

        private readonly ObservableAligningCollection<ICommandItem> _commands =
            new ObservableAligningCollection<ICommandItem>();

        public ObservableAligningCollection<ICommandItem> Commands => _commands;

        private readonly ObservableAligningCollection<ICommandItem> _selectedItemCommands =
            new ObservableAligningCollection<ICommandItem>();
        public ObservableAligningCollection<ICommandItem> SelectedItemCommands => _selectedItemCommands;

        public ICommand MainCommand { get; set; }

        public List<SolutionTreeViewModel> Solutions => _solutionVms;

        private TreeNodeViewModel _SelectedItem;


        public TreeNodeViewModel SelectedItem
        {
            get => _SelectedItem;
            set
            {
                if (_SelectedItem != value)
                {
                    _SelectedItem = value;
                    base.NotifyPropertyChanged(() => SelectedItem);
                }
            }
        }

        /// <summary>
        /// The list is rebuilt from scratch each time. Panel commands are copied with their start
        /// and end grouping. Then one selected node contributes its context menu, and several nodes
        /// contribute only the commands they share. If that yields nothing, the first root item's
        /// context menu is used. The additions are start-aligned, so they sit before the panel's
        /// end-aligned commands.
        /// </summary>
        public void RefreshSelectedItemsCommands()
        {
            _selectedItemCommands.Clear();
            _selectedItemCommands.CopyFrom(this.Commands);
            if (_currentSolution is object)
            {
                var selectedCommands = new List<ICommandItem>(); 
                // Only TreeNodeViewModel entries among the selected items are considered.
                var selectedItems = _currentSolution.SelectedItems.OfType<TreeNodeViewModel>().ToArray();
                if(selectedItems.Length == 1)
                {
                    var contextMenu = selectedItems
                        .Single()
                        .ContextMenu;
                    if (contextMenu is object)
                    {
                        selectedCommands.AddRange(contextMenu);
                    }

                }
                else if(selectedItems.Length > 1)
                {
                    selectedCommands.AddRange(GetCommonCommands(selectedItems));
                }

                if(selectedCommands.Count == 0)
                {
                    if( _currentSolution.Items.FirstOrDefault() is TreeNodeViewModel baseNode
                        && baseNode.ContextMenu is object)
                    {
                        selectedCommands.AddRange(baseNode.ContextMenu);
                    }
                }

                foreach(var cmd in selectedCommands)
                {
                    _selectedItemCommands.Add(cmd);
                }
            }
        }

        public void OnUpdateNodeProperties(IModelObject node)
        {
            // The refresh runs only when the changed object's id matches the id of the selected
            // node's property object.
            if (null != node 
                && SelectedItem is object 
                && SelectedItem.ModelObjectWithProperties is object 
                && SelectedItem.ModelObjectWithProperties.Id == node.Id)
            {
                SelectedItem.OnUpdateProperties();
            }
        }

        public void OnUpdateNodeProperties()
        {
            if (SelectedItem is object && 
                SelectedItem.ModelObjectWithProperties is object)
            {
                SelectedItem.OnUpdateProperties();
            }
        }

        /// <summary>
        /// Takes the MultiTargetCommandBase entries of the first node's menu and keeps each one
        /// whose exact runtime type appears in every selected node's menu. The returned instance is
        /// the first node's own command. For example, menus {Copy, Delete} and {Delete} give
        /// Delete. Types are compared with ==, so a subclass does not match its base.
        /// </summary>
        private IEnumerable<ICommandItem> GetCommonCommands(TreeNodeViewModel[] selectedItems)
        {
            if(selectedItems.Length == 0)
            {
                return Enumerable.Empty<ICommandItem>();
            }

            var result = new List<ICommandItem>();
            var referenceCommands = selectedItems
                .First().ContextMenu?.OfType<MultiTargetCommandBase>().ToArray()
                ?? new MultiTargetCommandBase[0];
            foreach (var referenceCommand in referenceCommands)
            {
                var contains = true;
                var testType = referenceCommand.GetType();
                
                foreach(var item in selectedItems)
                {
                    var testTypes = item.ContextMenu?
                        .Select(c => c?.GetType())
                        .ToArray();
                    // A node without a menu excludes every command.
                    if(testTypes == null || !testTypes.Contains(testType))
                    {
                        contains = false;
                        break;
                    }
                }
                if(contains)
                {
                    result.Add(referenceCommand);
                }
                
            }
            return result;
        }
    }
}
