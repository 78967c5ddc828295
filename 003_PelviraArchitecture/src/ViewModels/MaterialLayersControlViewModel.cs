/*
 * View models for editing the ordered material layers of a roof, slab or wall.
 * MaterialLayersControlViewModel wraps each MaterialLayer of an IMaterialLayersObject in a
 * MaterialLayerViewModel and tracks the selected index. Its commands add, remove, move and
 * re-hatch layers, and can also load or save layer templates and open the material library. Edits
 * made through the ObservableCollection are copied into the object's Materials collection by a
 * CollectionChanged handler, so both lists keep the same order. Each layer view model keeps a
 * reference back to the control view model, which it uses to reach the shared list of available
 * materials.
 */
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;
using Pelvira.Wpf.Extensions;
using Pelvira.Geometry;
using Pelvira.Architecture.Materials;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows;

namespace Pelvira.Architecture.ViewModels
{
    /// <summary>
    /// Shared state: _materialLayers mirrors MaterialLayersObject.Materials one-to-one by index,
    /// and _selectedLayerIndex is either -1 or an index into that list.
    /// </summary>
    internal class MaterialLayersControlViewModel : ViewModelBase
    {
        /// <summary>
        /// -1 until a data type is assigned; only the roof, slab and wall type values make
        /// DataTypeIsValid true.
        /// </summary>
        private int _dataType = -1;
        private ObservableCollection<MaterialLayerViewModel> _materialLayers;
        private int _selectedLayerIndex = -1;
        private IMaterialLayersObject _materialLayersObject;
        private bool _dataTypeIsValid = false;
        private double _defaultLayerWidth = 0.0;
        /// <summary>
        /// Lazily built cache behind Materials; it is reset to null after the library dialog is
        /// accepted, so the next read rebuilds it.
        /// </summary>
        private List<MaterialViewModel> m_materials;

        /// <summary>
        /// Plain holder used when no real entity supplies the layers; it starts with a new
        /// MaterialLayerCollection.
        /// </summary>
        private sealed class DefaultMaterialLayersObject : IMaterialLayersObject
        {
            private MaterialLayerCollectionBase _materials = new MaterialLayerCollection();
            private bool _componentsAreReversed = false;

            public MaterialLayerCollectionBase Materials
            {
                get
                {
                    return _materials;
                }
                set
                {
                    _materials = value;
                }
            }

            public bool ComponentsAreReversed
            {
                get
                {
                    return _componentsAreReversed;
                }
                set
                {
                    _componentsAreReversed = value;
                }
            }
        }

        /// <summary>
        /// MaterialLayersObject is assigned first, which fills MaterialLayers from the default
        /// object before any command exists. Each command gets a caption from resources and a
        /// numeric image identifier.
        /// </summary>
        public MaterialLayersControlViewModel(double defaultLayerWidth)
        {
            MaterialLayersObject = CreateDefaultMaterialLayersObject();
            _defaultLayerWidth = defaultLayerWidth;

            //
            // Creating commands
            //
            SaveAsTemplateCommand = new UICommand(
                SaveAsTemplate,
                CanSaveAsTemplate
            )
            {
                Name = Properties.Resources.MaterialsControl_SaveAsTemplate_CommandCaption,
                Description = Properties.Resources.MaterialsControl_SaveAsTemplate_CommandCaption,
                CommonImageIdentifier = 165
            };

            LoadFromTemplateCommand = new UICommand(
                LoadFromTemplate,
                CanLoadFromTemplate
            )
            {
                Name = Properties.Resources.MaterialsControl_LoadFromTemplate_CommandName,
                Description = Properties.Resources.MaterialsControl_LoadFromTemplate_CommandName,
                CommonImageIdentifier = 207
            };

            ShowMaterialLibraryCommand = new CommandItem(
                Properties.Resources.MaterialsControl_ShowMaterialLibrary_CommandCaption,
                ShowMaterialLibrary,
                577
            );

            AddLayerCommand = new CommandItem(
                Properties.Resources.MaterialsControl_AddLayer_CommandCaption,
                AddLayer,
                2
            );

            RemoveLayerCommand = new CommandItem(
                Properties.Resources.MaterialsControl_RemoveLayer_CommandCaption,
                RemoveLayer,
                CanExecuteSelectedLayerCommands,
                3
            );

            EditLayerHatchCommand = new CommandItem(
                Properties.Resources.MaterialsControl_EditLayerHatch_CommandCaption,
                EditLayerHatch,
                CanExecuteSelectedLayerCommands,
                506
            );

            // Moving up needs a selected layer that is not already first.
            MoveLayerUpCommand = new CommandItem(
                Properties.Resources.MaterialsControl_MoveLayerUp_CommandCaption,
                MoveLayerUp,
                (object a) => _selectedLayerIndex > 0,
                258
            );

            // Moving down needs a selection and at least one layer below it; for example, with 3
            // layers, indexes 0 and 1 allow the move and index 2 does not.
            MoveLayerDownCommand = new CommandItem(
                Properties.Resources.MaterialsControl_MoveLayerDown_CommandCaption,
                MoveLayerDown,
                (object a) => _selectedLayerIndex > -1 && _selectedLayerIndex < (_materialLayers.Count - 1),
                259
            );
        }

        /// <summary>
        /// Changing the type recomputes DataTypeIsValid, which in turn decides whether the template
        /// commands appear and can run.
        /// </summary>
        public int DataType
        {
            get { return _dataType; }
            set
            {
                if (_dataType != value)
                {
                    _dataType = value;
                    NotifyPropertyChanged(nameof(DataType));
                    DataTypeIsValid = (_dataType == DataServices.DbDataTypes.ObjRoof) ||
                        (_dataType == DataServices.DbDataTypes.ObjSlab) ||
                        (_dataType == DataServices.DbDataTypes.ObjWall);
                }
            }
        }

        /// <summary>
        /// Commands is notified as well, because the list it returns depends on this flag.
        /// </summary>
        public bool DataTypeIsValid
        {
            get { return _dataTypeIsValid; }
            private set
            {
                if (_dataTypeIsValid != value)
                {
                    _dataTypeIsValid = value;
                    NotifyPropertyChanged(nameof(DataTypeIsValid));
                    NotifyPropertyChanged(nameof(Commands));
                }
            }
        }

        /// <summary>
        /// Builds a new list on every read, with null entries between the command groups.
        /// </summary>
        public IEnumerable<ICommand> Commands
        {
            get
            {
                List<ICommand> commands = new List<ICommand>()
                {
                    SaveAsTemplateCommand,
                    LoadFromTemplateCommand,
                    null,
                    ShowMaterialLibraryCommand,
                    null,
                    AddLayerCommand,
                    RemoveLayerCommand,
                    null,
                    EditLayerHatchCommand,
                    null,
                    MoveLayerUpCommand,
                    MoveLayerDownCommand
                };
                if (!DataTypeIsValid)
                {
                    // Drops the save, load and first null entries, so only the library and layer
                    // commands remain when the data type is not roof, slab or wall.
                    commands.RemoveRange(0, 3);
                }
                return commands;
            }
        }

        /// <summary>
        /// Replacing the collection moves the CollectionChanged subscription from the old instance
        /// to the new one, so only the current list writes into MaterialLayersObject.Materials.
        /// Swapping in a new instance raises no CollectionChanged event, so Materials is not
        /// changed by the swap itself.
        /// </summary>
        public ObservableCollection<MaterialLayerViewModel> MaterialLayers
        {
            get { return _materialLayers; }
            private set
            {
                if (!object.ReferenceEquals(_materialLayers, value))
                {
                    if (_materialLayers != null)
                    {
                        _materialLayers.CollectionChanged -= MaterialLayers_CollectionChanged;
                    }
                    _materialLayers = value ?? (new ObservableCollection<MaterialLayerViewModel>());
                    if (_materialLayers != null)
                    {
                        _materialLayers.CollectionChanged += MaterialLayers_CollectionChanged;
                    }
                    NotifyPropertyChanged(nameof(MaterialLayers));
                    // A new list selects its first layer, or -1 when it is empty.
                    SelectedLayerIndex = (_materialLayers.Count > 0) ? 0 : -1;
                }
            }
        }

        /// <summary>
        /// The getter never returns null: a default holder is created on first use, and the setter
        /// replaces null with a default as well.
        /// </summary>
        public IMaterialLayersObject MaterialLayersObject
        {
            get
            {
                if (_materialLayersObject == null)
                {
                    _materialLayersObject = CreateDefaultMaterialLayersObject();
                }
                return _materialLayersObject;
            }
            set
            {
                if (!object.ReferenceEquals(_materialLayersObject, value))
                {
                    _materialLayersObject = value ?? CreateDefaultMaterialLayersObject();
                    NotifyPropertyChanged(nameof(MaterialLayersObject));
                    MaterialLayerCollectionBase materials = _materialLayersObject.Materials;
                    if (materials != null)
                    {
                        // Rebuilds the layer view models from the new object's Materials, in the
                        // same order, so indexes in both lists correspond.
                        MaterialLayers =
                            new ObservableCollection<MaterialLayerViewModel>(
                                materials.Select<MaterialLayer, MaterialLayerViewModel>((MaterialLayer a) => new MaterialLayerViewModel(this, a)));
                    }
                    else
                    {
                        MaterialLayers = new ObservableCollection<MaterialLayerViewModel>();
                    }
                }
            }
        }

        /// <summary>
        /// Each MaterialViewModel receives the list that is being filled, so all of them share one
        /// list of available materials.
        /// </summary>
        public IEnumerable<MaterialViewModel> Materials
        {
            get 
            {
                if (m_materials == null)
                {
                    m_materials = new List<MaterialViewModel>();
                    m_materials.AddRange(
                        new MaterialCollection()
                        .Select<Material, MaterialViewModel>((Material a) => new MaterialViewModel(a, m_materials))
                    );
                }
                return m_materials;
            }
        }

        /// <summary>
        /// Every change raises CanExecuteChanged on the commands, because removing, editing and
        /// moving all depend on the selection.
        /// </summary>
        public int SelectedLayerIndex
        {
            get { return _selectedLayerIndex; }
            set
            {
                if (_selectedLayerIndex != value)
                {
                    _selectedLayerIndex = value;
                    NotifyPropertyChanged(nameof(SelectedLayerIndex));
                    Commands.RaiseCanExecuteChangedEvent();
                }
            }
        }

        public ICommand AddLayerCommand
        {
            get; private set;
        }

        public ICommand EditLayerHatchCommand
        {
            get; private set;
        }

        public ICommand LoadFromTemplateCommand
        {
            get; private set;
        }

        public ICommand MoveLayerDownCommand
        {
            get; private set;
        }

        public ICommand MoveLayerUpCommand
        {
            get; private set;
        }

        public ICommand RemoveLayerCommand
        {
            get; private set;
        }

        public ICommand SaveAsTemplateCommand
        {
            get; private set;
        }

        public ICommand ShowMaterialLibraryCommand
        {
            get; private set;
        }

        /// <summary>
        /// Picks a new layer and an insert position from the current state, inserts it, then
        /// selects it. The insert raises Add, and the handler copies the layer into Materials at
        /// the same index.
        /// </summary>
        private void AddLayer(object obj)
        {
            MaterialLayer new_layer;
            int insert_pos;
            // Empty list: a layer of the default width with priority 1 and a fresh hatch of weight
            // 15, placed at index 0.
            if (!_materialLayers.Any<MaterialLayerViewModel>())
            {
                new_layer = new MaterialLayer(_defaultLayerWidth)
                {
                    Priority = 1,
                    Hatch = new Geometry.EntityGeometry(new Hatch()) { Weight = 15 }
                };
                insert_pos = 0;
            }
            else if (SelectedLayerIndex == -1)
            {
                // Layers exist but none is selected: a default-width layer with priority 1 is
                // appended at the end, without a hatch.
                new_layer = new MaterialLayer(_defaultLayerWidth);
                new_layer.Priority = 1;
                insert_pos = _materialLayers.Count;
            }
            else
            {
                // With a selection, the selected layer is cloned and inserted right after it with
                // priority one higher. For example, selecting index 1 with priority 2 adds a
                // priority-3 copy at index 2.
                MaterialLayer selected_layer = _materialLayers[SelectedLayerIndex].MaterialLayer;
                new_layer = (MaterialLayer)selected_layer.Clone();
                new_layer.Priority = selected_layer.Priority + 1;
                insert_pos = (SelectedLayerIndex + 1);
            }

            MaterialLayers.Insert(insert_pos, new MaterialLayerViewModel(this, new_layer));
            SelectedLayerIndex = insert_pos;
        }

        /// <summary>
        /// Shared CanExecute for removing and editing the hatch: there must be layers and a
        /// selection.
        /// </summary>
        private bool CanExecuteSelectedLayerCommands(object obj)
        {
            return (_materialLayers.Count > 0) && (SelectedLayerIndex != -1);
        }

        /// <summary>
        /// Needs a UIElement parameter inside a Window; that window's handle owns the modal hatch
        /// editor.
        /// </summary>
        private void EditLayerHatch(object obj)
        {
            if (SelectedLayerIndex < 0 || MaterialLayers.Count <= SelectedLayerIndex)
            {
                return;
            }
            if (obj is UIElement)
            {
                Window window = ((DependencyObject)obj).FindVisualParent<Window>();
                if (window == null)
                {
                    return;
                }
                EntityGeometry geom = MaterialLayers[SelectedLayerIndex].MaterialLayer.Hatch;
                // A layer without a hatch is edited on a new empty hatch, which is only stored if
                // the dialog returns true.
                if (geom == null)
                {
                    Hatch h = new Hatch();
                    geom = new EntityGeometry(h);
                }

                // The edited geometry is written through the layer view model's Hatch setter,
                // which also refreshes HatchName. The MaterialLayers notification runs
                // RedrawDependentObjects through the override below.
                if (Geometry.UI.HatchPropertiesEditor.ShowDialog(geom, window.GetWin32Window())) {
                    // The index is saved before the notification and written back afterwards, so
                    // the selection stays on the edited layer.
                    int selIdx = SelectedLayerIndex;
                    MaterialLayers[selIdx].Hatch = geom;
                    NotifyPropertyChanged(() => MaterialLayers);
                    SelectedLayerIndex = selIdx;
                }
            }
        }

        /// <summary>
        /// Public entry point, used by code that has a sender element rather than a command
        /// parameter.
        /// </summary>
        public void EditSelectedLayerHatch(object sender)
        {
            EditLayerHatch(sender);
        }

        private bool CanLoadFromTemplate(object parameter)
        {
            return DataTypeIsValid;
        }

        /// <summary>
        /// The parameter must be a DependencyObject inside a Window; its native handle owns the
        /// browse dialog.
        /// </summary>
        private void LoadFromTemplate(object parameter)
        {
            if (parameter is DependencyObject) {
                Window window = ((DependencyObject)parameter).FindVisualParent<Window>();
                if (window != null) {
                    System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(window);
                    LoadTemplate(helper.Handle);
                }
            }
        }

        /// <summary>
        /// Returns without changes if the data type is invalid, the connection is closed, nothing
        /// is chosen, the object fails to load or its entity has no material layers.
        /// </summary>
        private void LoadTemplate(IntPtr hWndParent)
        {
            if (!DataTypeIsValid)
            {
                return;
            }
            var conn = new DataServices.Connection();
            if (!conn.IsOpen)
            {
                return;
            }
            var filter = new DataServices.ElementFilter
            {
                DataType = DataType
            };
            var elems = conn.ShowElementBrowseDialog(filter, hWndParent);
            if (elems.Count > 0)
            {
                // Only the first selected element is used.
                var elem = elems.First();
                var dbMgr = new DataServices.McDataBaseObjectManagerBase();
                var dbObj = dbMgr.LoadObject(elem, null);
                if (dbObj == null)
                {
                    return;
                }
                MaterialLayerCollectionBase materials = null;
                if (dbObj.Entity is IMaterialLayersObject)
                {
                    materials = ((IMaterialLayersObject)dbObj.Entity).Materials;
                }
                else
                {
                    return;
                }
                // The current object's Materials is replaced in place, so the MaterialLayersObject
                // setter does not run; MaterialLayers is rebuilt here instead.
                MaterialLayersObject.Materials = materials;
                if (materials != null)
                {
                    MaterialLayers =
                        new ObservableCollection<MaterialLayerViewModel>(
                            materials.Select<MaterialLayer, MaterialLayerViewModel>((MaterialLayer a) => new MaterialLayerViewModel(this, a)));
                }
                else
                {
                    MaterialLayers = new ObservableCollection<MaterialLayerViewModel>();
                }
            }
        }

        private void MoveLayerDown(object obj)
        {
            MoveSelectedLayer(1);
        }

        private void MoveLayerUp(object obj)
        {
            MoveSelectedLayer(-1);
        }

        /// <summary>
        /// A negative moveDist moves the layer toward index 0. Out-of-range targets are ignored, so
        /// moving the last layer down does nothing.
        /// </summary>
        private void MoveSelectedLayer(int moveDist)
        {
            if ((moveDist == 0) || (SelectedLayerIndex < 0))
            {
                return;
            }

            int newPos = SelectedLayerIndex + moveDist;
            if ((0 <= newPos) && (newPos < MaterialLayers.Count))
            {
                // ObservableCollection.Move raises a Move event, and the handler makes the same
                // reorder in Materials. For example, Move(2, 1) removes at 2 and inserts at 1.
                MaterialLayers.Move(SelectedLayerIndex, newPos);
            }
        }

        /// <summary>
        /// Counting MaterialLayers matches counting Materials, because the handler keeps the two
        /// lists in step.
        /// </summary>
        private bool CanSaveAsTemplate(object parameter)
        {
            return DataTypeIsValid && (MaterialLayers.Count > 0);
        }

        /// <summary>
        /// The template name is generated from the materials, and the saved entity comes from
        /// GetDbEntity; a null entity ends the save.
        /// </summary>
        private void SaveAsTemplate(object parameter)
        {
            if (!DataTypeIsValid || (MaterialLayersObject.Materials.Count == 0))
            {
                return;
            }

            string templateName = ARRoot.GenerateMaterialCollectionName(MaterialLayersObject.Materials);
            DatabaseServices.McDbEntity dbEntity = GetDbEntity();
            if (dbEntity == null)
            {
                return;
            }
            NativeMethods.McSaveObjectAsTemplate(dbEntity.Entity, templateName);
        }

        /// <summary>
        /// After removal the same index stays selected if a layer now occupies it, otherwise the
        /// new last layer is selected. For example, removing index 2 of 3 selects 1, and removing
        /// the only layer gives -1.
        /// </summary>
        private void RemoveLayer(object obj)
        {
            if ((SelectedLayerIndex >= 0) && (SelectedLayerIndex < MaterialLayers.Count))
            {
                int removePos = SelectedLayerIndex;
                MaterialLayers.RemoveAt(SelectedLayerIndex);
                if (removePos < MaterialLayers.Count)
                {
                    SelectedLayerIndex = removePos;
                }
                else
                {
                    SelectedLayerIndex = MaterialLayers.Count - 1;
                }
            }
        }

        /// <summary>
        /// Opens the library dialog modally over the owning window, on a new view model built from
        /// MaterialLibrary.Materials.
        /// </summary>
        private void ShowMaterialLibrary(object obj)
        {
            if (obj is UIElement)
            {
                Window window = ((DependencyObject)obj).FindVisualParent<Window>();
                if (window == null)
                {
                    return;
                }
                MaterialLibraryDialogViewModel vm = new MaterialLibraryDialogViewModel(
                    MaterialLibrary.Materials);
                if (DialogManager.Instance.ShowDialog<Controls.MaterialLibraryDialog>(window.GetWin32Window().Handle, vm))
                {
                    vm.UpdateMaterialLibrary();
                    // Only an accepted dialog applies its changes; clearing the cache makes the
                    // next read of Materials rebuild from the updated library.
                    m_materials = null;
                    NotifyPropertyChanged(() => Materials);
                }
            }
        }

        /// <summary>
        /// Static, so callers outside this view model can create an empty holder of the same kind.
        /// </summary>
        public static IMaterialLayersObject CreateDefaultMaterialLayersObject()
        {
            return new DefaultMaterialLayersObject();
        }

        /// <summary>
        /// Produces the database entity to save as a template, in one of two ways depending on what
        /// MaterialLayersObject is.
        /// </summary>
        private DatabaseServices.McDbEntity GetDbEntity()
        {
            DatabaseServices.McDbEntity dbEntity = null;
            if (MaterialLayersObject is DatabaseServices.McEntity)
            {
                // Of the real entities, only slab-based ones and PT walls are accepted; any other
                // entity yields null.
                if (!(MaterialLayersObject is McSlabBase || MaterialLayersObject is McPTWall))
                {
                    return null;
                }
                // The clone has its embedded elements or sub-objects cleared, so the template
                // keeps the element's own data without what is placed inside it.
                dbEntity = (DatabaseServices.McDbEntity)((DatabaseServices.McEntity)MaterialLayersObject)
                    .DbEntity.Clone();
                DatabaseServices.McEntity matsEntity = dbEntity.Entity;
                if (matsEntity is McSlabBase) {
                    ((McSlabBase)matsEntity).EmbeddedElements.Clear();
                } else {
                    ((McPTBaseWall)(McPTWall)matsEntity).SubObjects.Clear();
                }
            } else {
                // Not an entity: a blank roof, slab or wall is created from DataType and given the
                // current Materials. Any other DataType leaves dummy null, and the method returns
                // null.
                DatabaseServices.McEntity dummy = null;
                if (DataType == DataServices.DbDataTypes.ObjRoof)
                    dummy = new McRoof();
                else if (DataType == DataServices.DbDataTypes.ObjSlab)
                    dummy = new McSlab();
                else if (DataType == DataServices.DbDataTypes.ObjWall)
                    dummy = new McPTWall();

                if (dummy is IMaterialLayersObject)
                {
                    ((IMaterialLayersObject)dummy).Materials = MaterialLayersObject.Materials;
                    dbEntity = dummy.DbEntity;
                }
            }
            return dbEntity;
        }

        /// <summary>
        /// Applies Add, Move and Remove from MaterialLayers to Materials at the same indexes; other
        /// actions leave Materials untouched. Nothing happens if Materials is null.
        /// </summary>
        private void MaterialLayers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            MaterialLayerCollectionBase targetCollection = MaterialLayersObject.Materials;
            if (targetCollection == null)
            {
                return;
            }
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                int insertPos = e.NewStartingIndex;
                foreach (MaterialLayerViewModel layerVM in e.NewItems)
                {
                    targetCollection.Insert(insertPos++, layerVM.MaterialLayer);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
                // Removes at the same position once per moved item, since each removal shifts the
                // following items down into that slot; the items are then inserted at the new
                // starting index.
                int oldPos = e.OldStartingIndex;
                foreach (MaterialLayerViewModel layerVM in e.OldItems)
                {
                    targetCollection.RemoveAt(oldPos);
                }
                int newPos = e.NewStartingIndex;
                foreach (MaterialLayerViewModel layerVM in e.NewItems)
                {
                    targetCollection.Insert(newPos++, layerVM.MaterialLayer);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                int remPos = e.OldStartingIndex;
                foreach (MaterialLayerViewModel layerVM in e.OldItems)
                {
                    targetCollection.RemoveAt(remPos);
                }
            }
        }

        /// <summary>
        /// Empty here; this is the hook that runs each time MaterialLayers is notified.
        /// </summary>
        public virtual void RedrawDependentObjects()
        {
        }

        /// <summary>
        /// Every MaterialLayers notification that reaches this overload, including the one raised
        /// after a hatch edit, triggers RedrawDependentObjects.
        /// </summary>
        protected override void NotifyPropertyChanged(string propertyName)
        {
            base.NotifyPropertyChanged(propertyName);
            if (propertyName == NameOf(() => MaterialLayers))
            {
                RedrawDependentObjects();
            }
        }
    }

    /// <summary>
    /// Wraps one MaterialLayer and writes every change straight to it. The parent reference is used
    /// only to reach the shared material list.
    /// </summary>
    internal class MaterialLayerViewModel : ViewModelBase
    {
        private MaterialLayersControlViewModel m_matLayersControlVM;
        private MaterialLayer _materialLayer;
        private string _hatchName;

        public MaterialLayerViewModel(MaterialLayersControlViewModel matLayersControlVM, MaterialLayer layer)
        {
            m_matLayersControlVM = matLayersControlVM;
            _materialLayer = layer;
            // HatchName is cached here and kept current only through the Hatch setter; a null
            // layer gives the name for a null hatch.
            _hatchName = MaterialViewModel.GetHatchName(layer == null ? null : layer.Hatch);
        }

        public string HatchName
        {
            get { return _hatchName; }
            private set
            {
                if (_hatchName != value)
                {
                    _hatchName = value;
                    NotifyPropertyChanged(() => HatchName);
                }
            }
        }

        /// <summary>
        /// Stores the new geometry without comparing it to the old one, then recomputes the cached
        /// name.
        /// </summary>
        public Pelvira.Geometry.EntityGeometry Hatch
        {
            get { return _materialLayer.Hatch; }
            set
            {
                _materialLayer.Hatch = value;
                HatchName = MaterialViewModel.GetHatchName(value);
            }
        }

        public MaterialViewModel Material
        {
            // Each read builds a new MaterialViewModel. If the layer's material is an IMaterial
            // that is not a Material, the `as` cast passes null.
            get { return new MaterialViewModel(_materialLayer.Material as Material, _GetMaterials()); }
            set 
            {
                IMaterial matValue = null;
                if (value != null)
                {
                    matValue = value.Material;
                }
                // Materials are compared by reference, so an equal but separate instance still
                // counts as a change.
                if (!object.ReferenceEquals(_materialLayer.Material, matValue))
                {
                    _materialLayer.Material = matValue;
                    NotifyPropertyChanged(() => Material);
                    // A non-null material overwrites the layer's priority and hatch with its own;
                    // clearing the material keeps the layer's current values.
                    if (value != null)
                    {
                        _materialLayer.Priority = matValue.Priority;
                        _materialLayer.Hatch = matValue.Hatch;
                    }

                    NotifyPropertyChanged(() => Priority);
                    NotifyPropertyChanged(() => MaterialName);
                    // Assigning through the property refreshes HatchName to match the hatch that
                    // may have just been copied.
                    Hatch = _materialLayer.Hatch;
                }
            }
        }

        public MaterialLayer MaterialLayer
        {
            get { return _materialLayer; }
        }

        public int Priority
        {
            get { return _materialLayer.Priority; }
            set
            {
                if (_materialLayer.Priority != value)
                {
                    _materialLayer.Priority = value;
                    NotifyPropertyChanged(() => Priority);
                }
            }
        }

        public double Width
        {
            get { return _materialLayer.Width; }
            set
            {
                if (_materialLayer.Width != value)
                {
                    _materialLayer.Width = value;
                    NotifyPropertyChanged(() => Width);
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the layer has no material.
        /// </summary>
        public string MaterialName
        {
            get
            {
                if (_materialLayer.Material != null)
                {
                    return _materialLayer.Material.Name;
                }
                return string.Empty;
            }
            set
            {
                IMaterial mat = _materialLayer.Material;

                if (mat != null)
                {
                    // Renaming builds a new Material with the old category, priority and hatch,
                    // and assigns it through the Material setter; the shared library instance is
                    // not renamed. string.Compare here is case-sensitive, so "Brick" and "brick"
                    // count as different.
                    if (string.Compare(mat.Name, value) != 0)
                    {
                        Material newMat = new Material(value, mat.Category, mat.Priority, mat.Hatch);
                        this.Material = new MaterialViewModel(newMat, _GetMaterials());
                        NotifyPropertyChanged(() => MaterialName);
                    }
                }
                else
                {
                    // With no material yet, a new one is built from the layer's own priority and
                    // hatch, with a null category.
                    Material newMat = new Material(value, null, _materialLayer.Priority, _materialLayer.Hatch);
                    this.Material = new MaterialViewModel(newMat, _GetMaterials());
                    NotifyPropertyChanged(() => MaterialName);
                }
            }
        }

        /// <summary>
        /// Returns null when the layer view model has no parent control view model.
        /// </summary>
        private IEnumerable<MaterialViewModel> _GetMaterials()
        {
            IEnumerable<MaterialViewModel> materials = null;
            if (m_matLayersControlVM != null)
            {
                materials = m_matLayersControlVM.Materials;
            }
            return materials;
        }
    }
}
