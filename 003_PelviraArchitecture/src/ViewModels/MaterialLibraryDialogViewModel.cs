/*
 * Edits a copy of a material collection in a dialog. Materials wraps each material of the
 * collection in a working list on first read. The add, remove and edit-hatch commands change only
 * that list and the selected index. UpdateMaterialLibrary replaces the collection contents with
 * the list. The commands use _materials directly, so Materials must have been read before any of
 * them runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Pelvira.Architecture.Materials;
using Pelvira.Geometry;
using Pelvira.Wpf.Extensions;
using Pelvira.Geometry.UI;
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Architecture.ViewModels
{
    internal class MaterialLibraryDialogViewModel : BaseDialogViewModel
    {
        private List<MaterialViewModel> _materials;
        private readonly IMaterialCollection _materialCollection;
        private int _selectedMaterialIndex;
        private IEnumerable<ICommand> _commands;

        public MaterialLibraryDialogViewModel(IMaterialCollection materialCollection)
            : base(Properties.Resources.MaterialLibraryDialog_Caption, "MCS_HELP_ARCHITECTURE_MATERIALS_DLG")
        {
            // -1 means no material is selected.
            _selectedMaterialIndex = -1;
            _materialCollection = materialCollection;
        }

        public override IEnumerable<ICommand> Commands
        {
            get
            {
                if (_commands == null)
                {

                    var temp = new List<ICommand>();

                    // Built once and cached; the list holds null entries between the command
                    // groups, so consumers must accept nulls.
                    temp.Add(null);

                    temp.Add(new CommandItem(Properties.Resources.MaterialLibraryControl_CreateMaterial_CommandCaption,
                        AddMaterial, CommandItem.CommandType.AddMaterial));

                    // Remove and edit-hatch are enabled only while the selected index points into
                    // the list.
                    temp.Add(new CommandItem(Properties.Resources.MaterialLibraryControl_DeleteMaterial_CommandCaption,
                        RemoveMaterial, CanExecuteSelectedMaterialCommands, CommandItem.CommandType.RemoveMaterial));

                    temp.Add(null);


                    temp.Add(new CommandItem(
                        Properties.Resources.MaterialLibraryControl_EditMaterialHatch_CommandCaption, EditMaterialHatch,
                        CanExecuteSelectedMaterialCommands, CommandItem.CommandType.EditMaterialHatch));

                    _commands = temp;
                }

                return _commands;
            }
        }
      
        public IEnumerable<MaterialViewModel> Materials
        {
            get
            {
                if (_materials == null)
                {
                    _materials = new List<MaterialViewModel>();

                    // Each view model gets the shared working list, not a copy of it.
                    _materials.AddRange(_materialCollection.Select(a => new MaterialViewModel(a, _materials)));
                }

                // A read-only wrapper, so changes go only through the commands.
                return _materials.AsReadOnly();
            }
        }

        public int SelectedMaterialIndex
        {
            get { return _selectedMaterialIndex; }
            set
            {
                
                if (_selectedMaterialIndex != value)
                {
                    _selectedMaterialIndex = value;
                    NotifyPropertyChanged(() => SelectedMaterialIndex);
                    // Re-evaluates every command's CanExecute so remove and edit-hatch follow the
                    // selection.
                    Commands.RaiseCanExecuteChangedEvent();
                }
            }
        }

        /// <summary>
        /// Does nothing if Materials was never read; otherwise it clears the collection and re-adds
        /// the materials in list order.
        /// </summary>
        public void UpdateMaterialLibrary()
        {
            if (_materials != null)
            {
                _materialCollection.Clear();
                _materialCollection.AddRange(_materials.Select(a => a.Material), true);
            }
        }

        /// <summary>
        /// Three cases: an empty list gets a blank material with priority 1; a valid selection gets
        /// a copy inserted right after it; otherwise the last material is copied and appended.
        /// Example: selecting index 2 with priority 5 inserts a copy with priority 6 at index 3 and
        /// selects it. Other priorities are not changed.
        /// </summary>
        private void AddMaterial(object obj)
        {
            MaterialViewModel mat;


            if (!_materials.Any())
            {
                mat = new MaterialViewModel(new Material("", "", 1, null), _materials);
                _materials.Add(mat);
            }



            else
            {
                Material newMaterial;

                if (0 <= _selectedMaterialIndex && _selectedMaterialIndex < _materials.Count)
                {
                    var selectedMaterial = _materials[_selectedMaterialIndex].Material;
                    newMaterial = new Material(selectedMaterial);
                    newMaterial.Priority = newMaterial.Priority + 1;
                    mat = new MaterialViewModel(newMaterial, _materials);
                    _materials.Insert(_selectedMaterialIndex + 1, mat);
                }
                else
                {
                    newMaterial = new Material(this.Materials.Last().Material);
                    newMaterial.Priority = newMaterial.Priority + 1;
                    mat = new MaterialViewModel(newMaterial, _materials);
                    _materials.Add(mat);
                }
            }

            // The list is announced before the selection moves, so the new index refers to rows
            // that are already shown.
            NotifyPropertyChanged(() => Materials);

            SelectedMaterialIndex = _materials.IndexOf(mat);
        }

        private void RemoveMaterial(object obj)
        {
            if (!_materials.Any())
            {
                return;
            }
            if (0 <= _selectedMaterialIndex && _selectedMaterialIndex < _materials.Count)
            {
                // Example: removing index 2 of 5 leaves 4 items and keeps index 2, now the next
                // item; removing index 4 of 5 leaves 4 items, so the selection becomes -1.
                var tempNum = SelectedMaterialIndex;
            _materials.RemoveAt(_selectedMaterialIndex);

            NotifyPropertyChanged(() => Materials);

            SelectedMaterialIndex = tempNum < _materials.Count ? tempNum : -1;
            }
        }

        /// <summary>
        /// Public entry for the hatch edit; sender must be a UIElement inside a Window, or nothing
        /// happens.
        /// </summary>
        public void EditSelectedMaterialHatch(object sender)
        {
            EditMaterialHatch(sender);
        }

        private void EditMaterialHatch(object obj)
        {
            var uiElem = obj as UIElement;

            if (uiElem != null)
            {
                var currentWindow = uiElem.FindVisualParent<Window>();
                if (currentWindow == null)
                    return;

                if (!CanExecuteSelectedMaterialCommands(obj))
                    return;

                // A material without a hatch starts from a new hatch geometry; the result is
                // stored back only when the editor dialog returns true.
                EntityGeometry geometry = _materials[_selectedMaterialIndex].Hatch;

                if (geometry == null)
                    geometry = new EntityGeometry(new Hatch());

                if (HatchPropertiesEditor.ShowDialog(geometry, currentWindow.GetWin32Window()))
                {
                    _materials[_selectedMaterialIndex].Hatch = geometry;
                }
            }
        }

        private bool CanExecuteSelectedMaterialCommands(object obj)
        {
            // Same value as the field; the check matches the range test used in AddMaterial and
            // RemoveMaterial.
            var tempSelectedIndex = SelectedMaterialIndex;

            return 0 <= tempSelectedIndex && tempSelectedIndex < _materials.Count;
        }
    }
}
