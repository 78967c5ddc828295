/*
 * Holds WPF view models for dialog windows. BaseDialogViewModel carries the caption, help id,
 * options id and command list, and TabbedDialogViewModel adds the selected tab index.
 * MaterialLibraryDialogViewModel edits a working list of MaterialViewModel items that share that
 * list for name checks. Its edits reach the IMaterialCollection only when UpdateMaterialLibrary is
 * called. SlabBaseEditDialogViewModel, used by the slab and roof dialogs, subscribes to its slab's
 * events to rebuild or refresh the property grid and redraw the slab.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.ComponentModel;
using Pelvira.Architecture.DynamicProperties;
using Pelvira.Architecture.Materials;
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.DatabaseServices;
using Pelvira.Geometry.UI;
using Pelvira.Geometry;
using Pelvira.Wpf.Extensions;
using Pelvira.Wpf.ViewModels.Commands;
using Pelvira.Wpf.ViewModels;
using Pelvira;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System;

namespace Pelvira.Architecture.ViewModels
{
    /// <summary>
    /// A null caption, help id or options id passed to any constructor is stored as an empty
    /// string. The help id and options id can be set only through a constructor.
    /// </summary>
    internal class BaseDialogViewModel : ViewModelBase
    {
        private string _caption;
        private string _helpId;
        private string _optionsId;

        /// <summary>
        /// HelpId and OptionsId go through their private setters, so changing them raises a
        /// notification, while the caption goes straight into the field.
        /// </summary>
        public BaseDialogViewModel()
        {
            _caption = string.Empty;
            HelpId = string.Empty;
            OptionsId = string.Empty;
        }

        public BaseDialogViewModel(string caption) : this()
        {
            _caption = caption ?? string.Empty;
        }

        public BaseDialogViewModel(string caption, string helpId) : this(caption)
        {
            HelpId = helpId ?? string.Empty;
        }

        public BaseDialogViewModel(string caption, string helpId, string optionsId) : this(caption, helpId)
        {
            OptionsId = optionsId ?? string.Empty;
        }

        public string Caption
        {
            get => _caption;
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    NotifyPropertyChanged(() => Caption);
                }
            }
        }

        public string HelpId
        {
            get => _helpId;
            private set
            {
                if (_helpId != value)
                {
                    _helpId = value;
                    NotifyPropertyChanged(() => HelpId);
                }
            }
        }
        public string OptionsId
        {
            get => _optionsId;
            private set
            {
                if (_optionsId != value)
                {
                    _optionsId = value;
                    NotifyPropertyChanged(() => OptionsId);
                }
            }
        }

        /// <summary>
        /// The base returns a new empty list on every read, so a dialog with no overrides shows no
        /// commands.
        /// </summary>
        public virtual IEnumerable<ICommand> Commands
        {
            get => new List<ICommand>();
        }
    }

    internal abstract class TabbedDialogViewModel : BaseDialogViewModel
    {
        private int _selectedTabIndex;

        public abstract List<TabItemViewModel> Tabs { get; }

        /// <summary>
        /// The parameterless form starts at -1, meaning no tab is selected. The other form uses the
        /// caller's start index unchecked.
        /// </summary>
        protected TabbedDialogViewModel()
        {
            SelectedTabIndex = -1;
        }

        protected TabbedDialogViewModel(string caption,string helpId,string optionsId, int startTabIndex) : base(caption,helpId,optionsId)
        {
            SelectedTabIndex = startTabIndex;
        }

        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set
            {
                if (_selectedTabIndex != value)
                {
                    _selectedTabIndex = value;
                    NotifyPropertyChanged(() => SelectedTabIndex);
                }
            }
        }
    }

    internal abstract class TabItemViewModel : ViewModelBase
    {
        public abstract string Caption { get; }
    }

    /// <summary>
    /// The working list _materials is created lazily by Materials. AddMaterial, RemoveMaterial and
    /// the hatch editor change only that list and the Material objects in it. UpdateMaterialLibrary
    /// then copies the list back into the collection.
    /// </summary>
    internal class MaterialLibraryDialogViewModel : BaseDialogViewModel
    {
        private List<MaterialViewModel> _materials;
        private readonly IMaterialCollection _materialCollection;
        private int _selectedMaterialIndex;
        private IEnumerable<ICommand> _commands;
        
        public MaterialLibraryDialogViewModel(IMaterialCollection materialCollection) : base(Properties.Resources.MaterialLibraryDialog_Caption,
                                                                                                         "MCS_HELP_ARCHITECTURE_MATERIALS_DLG" )
        {
            // -1 means no material is selected.
            _selectedMaterialIndex = -1;
            _materialCollection = materialCollection;
        }

        /// <summary>
        /// Built on first read and cached. Create is always enabled, while delete and edit hatch
        /// are enabled only when CanExecuteSelectedMaterialCommands finds a valid selection.
        /// </summary>
        public override IEnumerable<ICommand> Commands
        {
            get
            {
                if (_commands is null)
                {
                    var commands = new List<ICommand>
                    {
                        null, // разделитель
                        new Architecture.ViewModels.Commands.ImageCachingCommandBase(Properties.Resources.MaterialLibraryControl_CreateMaterial_CommandCaption,
                                                                     (McContext.Images)2,
                                                                     AddMaterial),
                        new Architecture.ViewModels.Commands.ImageCachingCommandBase(Properties.Resources.MaterialLibraryControl_DeleteMaterial_CommandCaption,
                                                                     (McContext.Images)3,
                                                                     RemoveMaterial,
                                                                     CanExecuteSelectedMaterialCommands),
                        null, // разделитель
                        new Architecture.ViewModels.Commands.ImageCachingCommandBase(Properties.Resources.MaterialLibraryControl_EditMaterialHatch_CommandCaption,
                                                                     (McContext.Images)506,
                                                                     EditMaterialHatch,
                                                                     CanExecuteSelectedMaterialCommands)
                    };

                    _commands = commands;
                }
                
                return _commands;
            }
        }

        public IEnumerable<MaterialViewModel> Materials
        {
            get 
            {
                // Each item gets the same list instance as its parent collection, so IsNameUnique
                // scans the live list, including later additions and removals.
                if (_materials is null)
                {
                    _materials = new List<MaterialViewModel>();
                    _materials.AddRange(_materialCollection.Select(material => new MaterialViewModel(material, _materials)));
                }
                
                // The read-only wrapper is over the live list, so it reflects edits made by the
                // commands.
                return _materials.AsReadOnly();
            }
        }

        public int SelectedMaterialIndex
        {
            get => _selectedMaterialIndex;
            set
            {
                if (_selectedMaterialIndex != value)
                {
                    _selectedMaterialIndex = value;
                    NotifyPropertyChanged(() => SelectedMaterialIndex);
                    // Refreshes CanExecute on the cached commands so delete and edit hatch follow
                    // the new selection.
                    Commands.RaiseCanExecuteChangedEvent();
                }
            }
        }

        /// <summary>
        /// Replaces the collection's contents with the working materials in list order. When
        /// Materials was never read, the list is null and the collection is left untouched.
        /// </summary>
        public void UpdateMaterialLibrary()
        {
            if (!(_materials is null))
            {
                _materialCollection.Clear();
                _materialCollection.AddRange(_materials.Select(materialVm => materialVm.Material), true);
            }
        }

        /// <summary>
        /// With an empty list, adds a blank material with priority 1. With a valid selection,
        /// copies the selected material with priority one higher and inserts it just after.
        /// Otherwise it copies the last material and appends it. Example: selected index 2 with
        /// priority 5 gives a copy with priority 6 at index 3, which becomes the selection.
        /// </summary>
        void AddMaterial(object obj)
        {
            MaterialViewModel newMaterialVm;

            if (!_materials.Any())
            {
                newMaterialVm = new MaterialViewModel(new Material("", "", 1, null), _materials);
                _materials.Add(newMaterialVm);
            }
            else
            {
                if (_selectedMaterialIndex >= 0 && _selectedMaterialIndex < _materials.Count)
                {
                    Material m = _materials[_selectedMaterialIndex].Material;

                    var newMaterial = new Material(m);
                    newMaterial.Priority = newMaterial.Priority + 1;
                    
                    newMaterialVm = new MaterialViewModel(newMaterial, _materials);
                    _materials.Insert(_selectedMaterialIndex + 1, newMaterialVm);
                }
                else
                {
                    var newMaterial = new Material(Materials.Last().Material);
                    newMaterial.Priority = newMaterial.Priority + 1;
                    
                    newMaterialVm = new MaterialViewModel(newMaterial, _materials);
                    _materials.Add(newMaterialVm);
                }
            }

            // Materials is notified before the selection changes, so the view has the new item
            // when the index points to it.
            NotifyPropertyChanged(() => Materials);
            SelectedMaterialIndex = _materials.IndexOf(newMaterialVm);
        }

        /// <summary>
        /// The removed position keeps the selection, so the next item becomes selected. Example:
        /// removing index 2 from three items leaves two, and 2 is not below 2, so the selection
        /// becomes -1.
        /// </summary>
        void RemoveMaterial(object obj)
        {
            if (!_materials.Any())
                return;

            if (_selectedMaterialIndex >= 0 && _selectedMaterialIndex < _materials.Count)
            {
                var selectedMaterialIndex = SelectedMaterialIndex;
                _materials.RemoveAt(_selectedMaterialIndex);

                NotifyPropertyChanged(() => Materials);
                SelectedMaterialIndex = selectedMaterialIndex < _materials.Count ? selectedMaterialIndex : -1;
            }
        }

        /// <summary>
        /// Public entry point for the view that skips the command's CanExecute, which is why
        /// EditMaterialHatch checks the selection itself.
        /// </summary>
        public void EditSelectedMaterialHatch(object sender) => EditMaterialHatch(sender);

        /// <summary>
        /// Needs a UIElement to find the owning window for the hatch dialog. A material without a
        /// hatch gets a new Hatch wrapped in EntityGeometry. That new hatch is stored only when
        /// ShowDialog returns true.
        /// </summary>
        void EditMaterialHatch(object obj)
        {
            if (obj is UIElement element)
            {
                var window = element.FindVisualParent<Window>();
                if (window is null)
                    return;

                // EditSelectedMaterialHatch calls this without the command's check of the selection.
                if (!CanExecuteSelectedMaterialCommands(obj))
                    return;

                EntityGeometry hatchGeom = _materials[_selectedMaterialIndex].Hatch;
                if (hatchGeom == null)
                {
                    var hatch = new Hatch();
                    hatchGeom = new EntityGeometry(hatch);
                }

                if (HatchPropertiesEditor.ShowDialog(hatchGeom, window.GetWin32Window()))
                {
                    // Going through the Hatch setter also updates HatchName for the view.
                    _materials[_selectedMaterialIndex].Hatch = hatchGeom;
                }
            }
        }

        /// <summary>
        /// True only for an index inside the working list, e.g. 0 to 2 for three items.
        /// </summary>
        bool CanExecuteSelectedMaterialCommands(object obj)
        {
            int selectetedMaterialIndex = SelectedMaterialIndex;
            return selectetedMaterialIndex >= 0 && selectetedMaterialIndex < _materials.Count;
        }
    }

    /// <summary>
    /// Reads and writes go straight to the wrapped Material, so edits reach the library only when
    /// the owning dialog copies the list back.
    /// </summary>
    internal class MaterialViewModel : ViewModelBase
    {
        private readonly Material _material;
        private readonly IEnumerable<MaterialViewModel> _parentCollection;
        private string _hatchName;

        public MaterialViewModel(Material material, IEnumerable<MaterialViewModel> parentCollection)
        {
            _material = material;
            _parentCollection = parentCollection;
            // The hatch name is cached here and changed only through the Hatch setter.
            _hatchName = GetHatchName(material?.Hatch);
        }

        public Material Material => _material;

        public string Name
        {
            // The getter allows a null material, but the other members dereference it.
            get => _material?.Name ?? string.Empty;
            set
            {
                if (!string.Equals(_material.Name, value))
                {
                    _material.Name = value;
                    NotifyPropertyChanged(() => Name);
                    // Only this item announces its uniqueness change. Other items with the same
                    // name report the new value when they are read again.
                    NotifyPropertyChanged(() => IsNameUnique);
                }
            }
        }

        public int Priority
        {
            get => _material.Priority;
            set
            {
                if (_material.Priority != value)
                {
                    _material.Priority = value;
                    NotifyPropertyChanged(() => Priority);
                }
            }
        }

        public EntityGeometry Hatch
        {
            get => _material.Hatch;
            // The hatch is always assigned, but HatchName raises a notification only when the
            // pattern name changes.
            set
            {
                _material.Hatch = value;
                HatchName = GetHatchName(value);
            }
        }

        public string HatchName
        {
            get => _hatchName;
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
        /// Returns an empty string for null geometry or geometry without a hatch, otherwise the
        /// hatch's pattern name.
        /// </summary>
        public static string GetHatchName(EntityGeometry hatchEntity)
        {
            if (hatchEntity == null)
                return string.Empty;

            var hatch = hatchEntity.HatchGeom;
            if (hatch == null)
                return string.Empty;

            return hatch.PatternName;
        }

        /// <summary>
        /// Counts items with an equal name, including this one, with case-sensitive ordinal
        /// comparison. Example: for names A, B, A, both A items return false. Without a parent
        /// collection it is always true.
        /// </summary>
        public bool IsNameUnique
        {
            get
            {
                if (_parentCollection != null)
                {
                    int count = 0;
                    foreach (var item in _parentCollection)
                    {
                        if (string.Equals(item.Name, Name))
                        {
                            ++count;
                        }
                    }
                    if (count > 1)
                        return false;
                }
                
                return true;
            }
        }
    }

    internal class SlabBaseEditDialogViewModel : TabbedDialogViewModel
    {
        private IEnumerable<ICommand> _commands;
        private bool _hasMaterials;
        private McSlabBase _slab;

        /// <summary>
        /// The property grid's settings path under the application's data registry path.
        /// </summary>
        public static string PropertyGridStoragePath => 
            McContext.GetDataPath(McContext.DataPathType.DATA_REG_PATH) + "\\Architecture\\SlabDialog\\PropertyGrid";

        /// <summary>
        /// Assigning through Slab subscribes to its events. _hasMaterials records whether the slab
        /// had materials, for comparison on each geometry change.
        /// </summary>
        protected SlabBaseEditDialogViewModel(McSlabBase slab, string dialogTitle, string helpId, string optionsId, int startTabIndex) : base(dialogTitle,helpId,optionsId, startTabIndex)
        {
            Slab = slab;
            _hasMaterials = slab.Materials.Any();

            // The canExecute argument is null, and the command is listed after the separator in
            // Commands.
            EditHatchCommand = new UICommand(EditHatch, null)
            {
                Name = Architecture.Properties.Resources.SlabEditDialog_EditSlabHatch_CommandCaption,
                Description = Architecture.Properties.Resources.SlabEditDialog_EditSlabHatch_CommandCaption,
                CommonImageIdentifier = 506,
            };

            ResetContourCommand = new UICommand(ResetContour, null)
            {
                Name = Architecture.Properties.Resources.SlabEditDialog_ResetSlabContour_CommandCaption,
                Description = Architecture.Properties.Resources.SlabEditDialog_ResetSlabContour_CommandCaption,
                CommonImageIdentifier = 650,
            };

            _commands = new List<ICommand>
            {
                null, // сепаратор
                EditHatchCommand,
                ResetContourCommand,
            };
        }

        /// <summary>
        /// Handlers are moved from the old slab to the new one, so a replaced slab no longer drives
        /// this dialog.
        /// </summary>
        public McSlabBase Slab
        {
            get => _slab;
            set
            {
                if (_slab != value)
                {
                    if (_slab != null)
                    {
                        _slab.DynamicPropertyChanged -= OnSlabDynamicPropertyChanged;
                        _slab.GeometryPropertiesChanged -= OnSlabGeometryPropertiesChanged;
                    }

                    _slab = value;

                    if (_slab != null)
                    {
                        _slab.DynamicPropertyChanged += OnSlabDynamicPropertyChanged;
                        _slab.GeometryPropertiesChanged += OnSlabGeometryPropertiesChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Builds new tab view models on every read, so a binding that reads twice gets separate
        /// instances.
        /// </summary>
        public override List<TabItemViewModel> Tabs
        {
            get
            {
                var tabsVm = new List<TabItemViewModel>();

                tabsVm.Add(new SlabMaterialsTabItemViewModel(Slab));
                tabsVm.Add(new SlabEmbeddedElementsTabItemViewModel(Slab));

                return tabsVm;
            }
        }

        public override IEnumerable<ICommand> Commands => _commands;

        /// <summary>
        /// Builds a new descriptor from the slab's database entity on every read. Raising a change
        /// for Properties makes a bound grid rebuild its rows.
        /// </summary>
        public ICustomTypeDescriptor Properties
        {
            get
            {
                var typeDescriptor = new ArchEditableTypeDescriptor();
                typeDescriptor.AddPropertiesFrom(Slab.DbEntity, false);

                return typeDescriptor;
            }
        }

        public ICommand EditHatchCommand { get; private set; }

        public ICommand ResetContourCommand { get; private set; }

        /// <summary>
        /// Edits the slab's hatch geometry in the dialog owned by the button's window, then redraws
        /// the slab whatever the dialog returns.
        /// </summary>
        void EditHatch(DelegateCommand command, object obj)
        {
            if (obj is UIElement element)
            {
                var window = element.FindVisualParent<Window>();
                if (window is null)
                    return;

                HatchPropertiesEditor.ShowDialog(Slab.HatchGeomEntity, window.GetWin32Window());
                Slab.Redraw(McSlabBase.RedrawOptions.Slab);
            }
        }

        /// <summary>
        /// Without a window nothing happens. The window is hidden while the slab builds its body
        /// contour, then shown again before the slab is redrawn.
        /// </summary>
        void ResetContour(DelegateCommand cmd, object command) 
        {
            Window window = null;
            if (command is DependencyObject dependencyObj)
                window = dependencyObj.FindVisualParent<Window>();

            if (window is null)
                return;

            window.HideWindow();

            Slab.ConstructBodyContour();

            window.ShowWindow();
            Slab.Redraw(McSlabBase.RedrawOptions.Slab);
        }

        /// <summary>
        /// A full redraw after a property edit, compared with the slab-only redraw after hatch or
        /// contour changes.
        /// </summary>
        public void OnSlabPropertyEdited() => Slab.Redraw(McSlabBase.RedrawOptions.All);

        /// <summary>
        /// Only AxisAlignment and EdgeType rebuild the property grid. All other property changes
        /// are ignored here.
        /// </summary>
        private void OnSlabDynamicPropertyChanged(object sender, DynamicPropertyChangedEventArgs e)
        {
            if (!(sender is McSlabBase) || e is null)
                return;

            switch (e.PropertyName)
            {
                case "AxisAlignment":
                case "EdgeType":
                    NotifyPropertyChanged(nameof(Properties));
                    break;
            }
        }

        /// <summary>
        /// When the slab gains its first material or loses its last, the property set changes and
        /// the descriptor is rebuilt. Otherwise a message is posted so the grid refreshes only its
        /// values. The slab is redrawn either way.
        /// </summary>
        private void OnSlabGeometryPropertiesChanged(object sender, System.EventArgs e)
        {
            var hasMaterials = Slab.Materials.Any();

            if (hasMaterials != _hasMaterials)
            {
                _hasMaterials = hasMaterials;
                NotifyPropertyChanged(() => Properties);
            }
            else
            {
                DialogManager.Instance.PostMessage(new UpdateSlabPropertyValuesMessage());
            }

            Slab.Redraw(McSlabBase.RedrawOptions.All);
        }
    }

    /// <summary>
    /// A data-free signal posted through DialogManager that slab property values need refreshing.
    /// </summary>
    internal class UpdateSlabPropertyValuesMessage : DialogManagerMessage
    {
        public UpdateSlabPropertyValuesMessage() : base()
        {
        }
    }

    /// <summary>
    /// Opens on tab 0, with the roof title and options id "28400".
    /// </summary>
    internal class RoofEditDialogViewModel : SlabBaseEditDialogViewModel
    {
        public RoofEditDialogViewModel(McSlabBase slabBase) : base(slabBase,
                                                                          Architecture.Properties.Resources.RoofEditDialog_Title,
                                                                          "MCS_HELP_SLAB_DLG",
                                                                          "28400",
                                                                          0)
        {
        }
    }

    internal class SlabEditDialogViewModel : SlabBaseEditDialogViewModel
    {
        public SlabEditDialogViewModel(McSlabBase slabBase) : base(slabBase,
                                                                          Architecture.Properties.Resources.SlabEditDialog_Caption,
                                                                          "MCS_HELP_SLAB_DLG",
                                                                          "28230",
                                                                          0)
        {
        }
    }

    internal class SlabMaterialsTabItemViewModel : TabItemViewModel
    {
        private MaterialLayersControlViewModel _materialLayersControlViewModel;

        public SlabMaterialsTabItemViewModel(McSlabBase slab)
        {
            // The layers control starts from the slab's thickness. DataType is set for McRoof,
            // checked first, or McSlab, and any other slab type leaves the control's default. The
            // slab becomes the control's layers object last.
            _materialLayersControlViewModel = new MaterialLayersControlViewModel(slab.Thickness);

            if (slab is McRoof)
                _materialLayersControlViewModel.DataType = DataServices.DbDataTypes.ObjRoof;
            else if (slab is McSlab)
                _materialLayersControlViewModel.DataType = DataServices.DbDataTypes.ObjSlab;
            
            _materialLayersControlViewModel.MaterialLayersObject = slab;
        }

        public override string Caption => Properties.Resources.SlabEditDialog_MaterialLayers_TabCaption;

        public MaterialLayersControlViewModel MaterialLayersControlViewModel => _materialLayersControlViewModel;
    }
}
