/*
 * Shows a set of 3D joints as a tree and owns the menu commands that edit them. SetJointIds copies
 * the ids and calls Update, which rebuilds the top level and reuses the joint view model already
 * shown for the same id. DocumentChangesCompleted refreshes joints whose ids were reported as
 * changed. It then selects the component whose id was the last one left in
 * Joint3DService.ResultIds and expands every ancestor of that node. The command getters build each
 * command on first access and cache it, so the flat list and the grouped lists hold the same
 * instances that the properties return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;


namespace McKM.UI.Joint3DEditor
{
    internal class Joint3DStructureViewModel : TreeViewModelBase
    {
        /// <summary>
        /// The ids the tree is built from. SetJointIds always replaces this with a fresh list and
        /// never sets it to null.
        /// </summary>
        private List<McObjectId> _jointIds;

        #region Commands
        private MenuCommand _expandAllCommand;
        private MenuCommand _collapseAllCommand;

        /// <summary>
        /// Cached on first read of AllCommands, so a list is built at most once per instance.
        /// </summary>
        private List<ICommand> _allCommands;
        #endregion

        #region AddEement Commands
        private MenuCommand _insertBeamCommand;
        private MenuCommand _insertColumnCommand;
        private MenuCommand _addObjectsCommand;
        /// <summary>
        /// Cached on first read of AddElementCommands. It holds three groups: cuttings, plates and
        /// angles.
        /// </summary>
        private List<CommandGroup> _addElementCommands;
        private MenuCommand _addCuttingByAngleCommand;
        private MenuCommand _addCuttingByObjectCommand;
        private MenuCommand _addCuttingByPartCommand;
        private MenuCommand _addCuttingByPlaneCommand;
        private MenuCommand _addCuttingByPointsCommand;
        private MenuCommand _addCuttingBySketchCommand;
        private MenuCommand _addEndPlateCommand;
        private MenuCommand _addCoverPlateCommand;
        private MenuCommand _addRibPlateCommand;
        private MenuCommand _addConnectionPlateCommand;
        private MenuCommand _addEndAngleCommand;
        private MenuCommand _addSideAngleCommand;

        private CopyJointElementCommand _copyJointElementCommand;
        private RemoveJointElementCommand _removeJointElementCommand;
        #endregion

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="jointIds"></param>
        public Joint3DStructureViewModel(IEnumerable<McObjectId> jointIds)
        {
            // Runs the same path as a later refresh, so the tree is already filled when
            // construction ends.
            SetJointIds(jointIds);
        }

        /// <summary>
        /// Команда развернуть все
        /// </summary>
        public MenuCommand ExpandAllCommand
        {
            get
            {
                // The command is created once and then reused, so every binding receives the same
                // instance.
                if (_expandAllCommand == null)
                {
                    _expandAllCommand = new MenuCommand("ExpandAll")
                    {
                        Header = Resources.CmdName_ExpandAll,
                        Description = Resources.CmdName_ExpandAll,
                        CommonImageIdentifier = 477,
                        ExecuteCallback = (s, p) => this.ExpandAll()
                    };
                }
                return _expandAllCommand;
            }
        }

        /// <summary>
        /// Команда свернуть все
        /// </summary>
        public MenuCommand CollapseAllCommand
        {
            get
            {
                if (_collapseAllCommand == null)
                {
                    _collapseAllCommand = new MenuCommand("CollapseAll")
                    {
                        Header = Resources.CmdName_CollapseAll,
                        Description = Resources.CmdName_CollapseAll,
                        CommonImageIdentifier = 478,
                        ExecuteCallback = (s, p) => this.CollapseAll()
                    };
                }
                return _collapseAllCommand;
            }
        }

        /// <summary>
        /// Все команды 
        /// </summary>
        public List<ICommand> AllCommands
        {
            get
            {
                // Each entry is read through its property getter, which creates that command if it
                // does not exist yet. The list therefore shares instances with the individual
                // properties rather than making copies.
                if (_allCommands == null)
                {
                    _allCommands = new List<ICommand>
                    {
                        InsertColumnCommand, 
                        InsertBeamCommand, 
                        AddObjectsCommand,

                        AddCuttingByAngleCommand, 
                        AddCuttingByObjectCommand, 
                        AddCuttingByPlaneCommand,
                        AddCuttingByPointsCommand, 
                        AddCuttingBySketchCommand, 
                        AddCuttingByPartCommand,
                        
                        AddEndPlateCommand, 
                        AddCoverPlateCommand, 
                        AddRibPlateCommand, 
                        AddConnectionPlateCommand, 
                        
                        AddEndAngleCommand, 
                        AddSideAngleCommand, 
                        
                        CopyJointElementCommand,
                        RemoveJointElementCommand
                    };
                }
                return _allCommands;
            }
        }

        /// <summary>
        /// Команда добавить балку
        /// </summary>
        public MenuCommand InsertBeamCommand
        {
            get
            {
                // The null-coalescing assignment builds the command on the first read only. Later
                // reads return the cached object.
                return _insertBeamCommand ?? (_insertBeamCommand = AddJointElementCommand.CreateInsertBeam(this));
            }
        }

        /// <summary>
        /// Команда добавить колонну 
        /// </summary>
        public MenuCommand InsertColumnCommand
        {
            get
            {
                return _insertColumnCommand ?? (_insertColumnCommand = AddJointElementCommand.CreateInsertColumn(this));
            }
        }

        /// <summary>
        /// Команда добавить профили по связи
        /// </summary>
        public MenuCommand AddObjectsCommand
        {
            get
            {
                return _addObjectsCommand ?? (_addObjectsCommand = AddJointElementCommand.CreateAddObjects(this));
            }
        }

        /// <summary>
        /// Команды добавить элементы 
        /// </summary>
        public List<CommandGroup> AddElementCommands
        {
            get
            {
                if (_addElementCommands == null)
                {
                    // The commands inside each group are listed in a different order from
                    // AllCommands. Each group lists its commands in its own order.
                    _addElementCommands = new List<CommandGroup>
                    {
                        new CommandGroup
                        {
                            GroupName = Resources.CuttingsCmdGroupName,
                            Commands = new List<ICommand>
                            {
                                AddCuttingByAngleCommand, 
                                AddCuttingByPlaneCommand,
                                AddCuttingByPointsCommand, 
                                AddCuttingByObjectCommand, 
                                AddCuttingBySketchCommand, 
                                AddCuttingByPartCommand
                            }
                        },

                        new CommandGroup
                        {
                            GroupName = Resources.PlatesCmdGroupName,
                            Commands = new List<ICommand>
                            {
                                AddEndPlateCommand, 
                                AddCoverPlateCommand, 
                                AddRibPlateCommand, 
                                AddConnectionPlateCommand
                            }
                        },

                        new CommandGroup
                        {
                            GroupName = Resources.AnglesCmdGroupName,
                            Commands = new List<ICommand>
                            {
                                AddEndAngleCommand, 
                                AddSideAngleCommand
                            }
                        }
                    };
                }
                return _addElementCommands;
            }
        }

        #region Cutting commands
        public MenuCommand AddCuttingByAngleCommand
        {
            get
            {
                return _addCuttingByAngleCommand ?? (_addCuttingByAngleCommand = AddJointElementCommand.CreateAddCuttingByAngle(this));
            }
        }

        public MenuCommand AddCuttingByObjectCommand
        {
            get
            {
                return _addCuttingByObjectCommand ?? (_addCuttingByObjectCommand = AddJointElementCommand.CreateAddCuttingByObject(this));
            }
        }

        public MenuCommand AddCuttingByPartCommand
        {
            get
            {
                return _addCuttingByPartCommand ?? (_addCuttingByPartCommand = AddJointElementCommand.CreateAddCuttingByPart(this));
            }
        }

        public MenuCommand AddCuttingByPlaneCommand
        {
            get
            {
                return _addCuttingByPlaneCommand ?? (_addCuttingByPlaneCommand = AddJointElementCommand.CreateAddCuttingByPlane(this));
            }
        }

        public MenuCommand AddCuttingByPointsCommand
        {
            get
            {
                return _addCuttingByPointsCommand ?? (_addCuttingByPointsCommand = AddJointElementCommand.CreateAddCuttingByPoints(this));
            }
        }

        public MenuCommand AddCuttingBySketchCommand
        {
            get
            {
                return _addCuttingBySketchCommand ?? (_addCuttingBySketchCommand = AddJointElementCommand.CreateAddCuttingBySketch(this));
            }
        }
        #endregion

        #region Plate commands
        public MenuCommand AddEndPlateCommand
        {
            get
            {
                return _addEndPlateCommand ?? (_addEndPlateCommand = AddJointElementCommand.CreateAddEndPlate(this));
            }
        }

        public MenuCommand AddCoverPlateCommand
        {
            get
            {
                return _addCoverPlateCommand ?? (_addCoverPlateCommand = AddJointElementCommand.CreateAddCoverPlate(this));
            }
        }

        public MenuCommand AddRibPlateCommand
        {
            get
            {
                return _addRibPlateCommand ?? (_addRibPlateCommand = AddJointElementCommand.CreateAddRibPlate(this));
            }
        }

        /// <summary>
        /// Because this property is private, code outside the class reaches this command only
        /// through AllCommands or the plates group.
        /// </summary>
        private MenuCommand AddConnectionPlateCommand
        {
            get
            {
                return _addConnectionPlateCommand ?? (_addConnectionPlateCommand = AddJointElementCommand.CreateAddConnectionPlate(this));
            }
        }

        public MenuCommand AddEndAngleCommand
        {
            get
            {
                return _addEndAngleCommand ?? (_addEndAngleCommand = AddJointElementCommand.CreateAddEndAngle(this));
            }
        }

        public MenuCommand AddSideAngleCommand
        {
            get
            {
                return _addSideAngleCommand ?? (_addSideAngleCommand = AddJointElementCommand.CreateAddSideAngle(this));
            }
        }
        #endregion

        public CopyJointElementCommand CopyJointElementCommand
        {
            get
            {
                // The command is given this view model, so every use of it works against this
                // tree.
                return _copyJointElementCommand ?? (_copyJointElementCommand = new CopyJointElementCommand(this));
            }
        }

        public RemoveJointElementCommand RemoveJointElementCommand
        {
            get
            {
                return _removeJointElementCommand ?? (_removeJointElementCommand = new RemoveJointElementCommand(this));
            }
        }

        /// <summary>
        /// Maps an object to the tree item that represents it. A null input gives null. A component
        /// gives a profile, plate or cutting item chosen by its ComponentClass. An id of a 3D joint
        /// instance gives a joint item. Anything else gives null.
        /// </summary>
        public static Joint3DStructureItemViewModel CreateItem(object parameter)
        {
            if (parameter == null)
                return null;

            Joint3DStructureItemViewModel viewModel = null;

            if (parameter is IKmJoint3dComponent)
            {
                IKmJoint3dComponent component = (IKmJoint3dComponent)parameter;
                switch (component.ComponentClass)
                {
                    case KmJoint3dComponentClass.FrameProfile:
                        viewModel = new ProfileComponentViewModel(component);
                        break;
                    case KmJoint3dComponentClass.JointPlate:
                        viewModel = new PlateComponentViewModel(component);
                        break;
                    case KmJoint3dComponentClass.IntegratedCutting:
                        viewModel = new CuttingComponentViewModel(component);
                        break;
                    // A component of any other class falls through and the method returns null.
                    default:
                        break;
                }
            }
            else if (parameter is McObjectId)
            {
                McObjectId jointId = (McObjectId)parameter;
                // An id that names an object of another type is ignored, and the result stays
                // null.
                if (jointId.IdentifiesObjectOfTypeID(KmJoint3dInstance.TypeID))
                {
                    viewModel = new Joint3DViewModel(jointId);
                }
            }
            return viewModel;
        }

        /// <summary>
        /// Метод обновления данных  соединения (после перерасчета/после каких либо изменений в модель) 
        /// </summary>
        /// <param name="appendedObjectIds"></param>
        /// <param name="changedObjectIds"></param>
        /// <param name="erasedObjectIds"></param>
        public void DocumentChangesCompleted(HashSet<McObjectId> appendedObjectIds, HashSet<McObjectId> changedObjectIds, HashSet<McObjectId> erasedObjectIds)
        {
            int nLen;

            // Only top-level joint items are checked. A joint is refreshed only when its own id is
            // in changedObjectIds, and a null set refreshes nothing.
            foreach (var item in Items)
            {
                if (item is Joint3DViewModel jointView)
                {
                    McObjectId jointId = jointView.JointId;
                    if (changedObjectIds != null && changedObjectIds.Contains(jointId))
                    {
                        jointView.UpdateState();
                        jointView.UpdateChildren();
                    }
                }
            }
            // Если соединение было создано через окно редактирования, то его нужно выделить. Найдем этот элемент и выделим его.
            nLen = Joint3DService.ResultIds.Count;
            // Only the last recorded id is used. The whole list is cleared first, so ids recorded
            // earlier are dropped: with [A, B] pending, B is selected and the list is empty
            // afterwards.
            if (nLen > 0)
            {
                McObjectId objectIdToSelect = Joint3DService.ResultIds[nLen - 1];
                Joint3DService.ResultIds.Clear();
                bool bSelected = false;

                // Рекурсивный локальный метод для обработки
                Action<IItemsSourceViewModel> selectRecursively = null;
                selectRecursively = new Action<IItemsSourceViewModel>((itemsSource) =>
                {
                    foreach (IItemViewModel item in itemsSource.Items)
                    {
                        var viewModel = (ITreeItemViewModel)item;
                        if (viewModel is Joint3DComponentViewModel)
                        {
                            // Nodes are matched by the id of their joint component. The first
                            // match found depth-first is selected and the search stops.
                            if (((Joint3DComponentViewModel)viewModel).JointComponent.ObjectId == objectIdToSelect)
                            {
                                viewModel.IsSelected = true;
                                bSelected = true;
                                return;
                            }
                        }

                        if (viewModel.HasItems)
                        {
                            selectRecursively(viewModel);
                            // When a descendant was selected, this node is expanded before
                            // returning. As the recursion unwinds, every ancestor on the path to
                            // the selected item opens.
                            if (bSelected)
                            {
                                viewModel.IsExpanded = true;
                                return;
                            }
                        }
                    }
                });

                // The search starts at this view model, so top-level joints are also expanded when
                // a match lies under them. If nothing matches, nothing is selected, but ResultIds
                // has still been cleared.
                if (HasItems)
                {
                    selectRecursively(this);
                }
            }
        }

        /// <summary>
        /// Обновление структуры узла 
        /// </summary>
        /// <param name="jointIds"></param>
        public void SetJointIds(IEnumerable<McObjectId> jointIds)
        {
            // The input is copied into a new list, so later changes to the caller's collection do
            // not alter the tree. A null input gives an empty list, which clears the tree.
            if (jointIds != null)
            {
                _jointIds = new List<McObjectId>(jointIds);
            }
            else
            {
                _jointIds = new List<McObjectId>();
            }
            Update();
        }

        /// <summary>
        /// Обновление структуры узла 
        /// </summary>
        public void Update()
        {
            // The current items are kept as a pool so that existing joint view models, along with
            // their state and children, can be reused after Items is cleared.
            List<IItemViewModel> updateItems = new List<IItemViewModel>(Items);
            Items.Clear();

            // When the id list is null, the tree is left empty.
            if (_jointIds == null)
                return;

            foreach (var jointId in _jointIds)
            {
                // Ids that do not name a 3D joint instance are skipped and get no node.
                if (jointId.IdentifiesObjectOfTypeID(KmJoint3dInstance.TypeID))
                {
                    Joint3DViewModel jointViewModel = null;

                    foreach (var item in updateItems)
                    {
                        if ((item is Joint3DViewModel) && ((Joint3DViewModel)item).JointId == jointId)
                        {
                            jointViewModel = (Joint3DViewModel)item;
                            break;
                        }
                    }

                    if (jointViewModel != null)
                    {
                        // The reused item is removed from the pool. If the same id appears twice,
                        // the second occurrence gets a new view model instead of the same object
                        // being shown twice.
                        updateItems.Remove(jointViewModel);
                    }
                    else
                    {
                        jointViewModel = new Joint3DViewModel(jointId);
                    }

                    // Each joint is added in the order of _jointIds. Pooled items that were not
                    // matched are dropped from the tree.
                    Items.Add(jointViewModel);
                    // Every joint, reused or new, is refreshed after it is added, so reused items
                    // also reflect current model data.
                    jointViewModel.UpdateState();
                    jointViewModel.UpdateChildren();
                }
            }
        }
    }
}
