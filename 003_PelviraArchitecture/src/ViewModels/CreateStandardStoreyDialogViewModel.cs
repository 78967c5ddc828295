/*
 * Backs a dialog that creates a storey from a chosen set of building levels. Levels holds one
 * checkable LevelItemViewModel per building level. Refresh reconciles that list with the building
 * after construction and after each run of the add-level command, and CheckedLevels yields the
 * levels the user kept checked. Validation requires a storey name and at least one checked level,
 * and every IsChecked change re-runs validation.
 */
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Pelvira.Architecture.ViewModels
{
    internal class CreateStandardStoreyDialogViewModel : ValidatingViewModel
    {
        /// <summary>
        /// Kept readonly and changed in place, so a view bound to it sees each add and remove.
        /// </summary>
        private readonly ObservableCollection<LevelItemViewModel> _levels = new ObservableCollection<LevelItemViewModel>();
        private readonly BuildingNode _building;
        private string _storeyName;
        /// <summary>
        /// Holds no data of its own; it gives the at-least-one-level rule a property to report its
        /// error on.
        /// </summary>
        private object _fakeSelectedItem;

        internal CreateStandardStoreyDialogViewModel(string storeyName, BuildingNode building)
        {
            _building = building;
            StoreyName = storeyName;

            var addLevelCmd = new AddLevelCommand(_building.Levels,
                                                  DialogManager.Instance,
                                                  OwnerWindowProvider.Instance,
                                                  building.NodeStorage.Transaction);
            // Levels created through the command appear in the list only because this handler
            // refreshes it.
            addLevelCmd.Executed += (sender, args) => Refresh();
            AddLevelCmd = addLevelCmd;

            Refresh();

            InitValidationRules();

        }

        private void Refresh()
        {
            // Levels of an existing storey whose name equals StoreyName, or none. They only decide
            // the initial check state of newly added items.
            var levelsInStorey = _building.Storeys
                        .FirstOrDefault(f => f.Name == StoreyName)?.GetLevels().ToArray() ?? new LevelNode[0];

            // Starts with every current item. Each item matched to a building level is removed
            // from this list, so whatever remains belongs to levels no longer in the building.
            var levelsToDelete = _levels.ToList();

            foreach (var level in _building.Levels)
            {
                var lvlVm = _levels.FirstOrDefault(lvlVm1 => lvlVm1.Id == level.Id);

                // Matched by Id: an existing item keeps its check state and only takes the level's
                // current name.
                if (lvlVm != null)
                {
                    levelsToDelete.Remove(lvlVm);
                    lvlVm.Name = level.Name;
                }
                else
                {
                    var isChecked = levelsInStorey.Any(a => a.Id == level.Id);

                    AddLevel(level, isChecked);
                }
            }

            foreach (var levelVm in levelsToDelete)
            {
                _levels.Remove(levelVm);
            }
        }

        /// <summary>
        /// Gets or sets name for new storey.
        /// </summary>
        public string StoreyName
        {
            get { return _storeyName; }
            set
            {
                if (_storeyName != value)
                {
                    _storeyName = value;
                    NotifyPropertyChanged(() => StoreyName);
                }
            }
        }

        public ObservableCollection<LevelItemViewModel> Levels
        {
            get { return _levels; }
        }

        public object FakeSelectedItem
        {
            get { return _fakeSelectedItem; }
            set { _fakeSelectedItem = value; NotifyPropertyChanged(() => FakeSelectedItem); }
        }

        /// <summary>
        /// Evaluated lazily on each enumeration, so it reflects the check states at the moment it
        /// is read.
        /// </summary>
        public IEnumerable<LevelNode> CheckedLevels
        {
            get { return Levels.Where(lvl => lvl.IsChecked).Select(lvl => lvl.LevelNode); }
        }

        public ICommandItem AddLevelCmd
        {
            get;
            set;
        }

        protected void InitValidationRules()
        {
            // Each condition describes the failing case: an empty name, or no checked level.
            AddPropertyValidationRule(
                () => StoreyName,
                () => Util.IsEmpty(StoreyName),
                Properties.Resources.CreateStandardStoreyDialogViewModel_StoreyNameShouldBeProvided_ValidationMessage);
            
            AddPropertyValidationRule(
                () => FakeSelectedItem,
                () => !CheckedLevels.Any(),
                Properties.Resources.CreateStandardStoreyDialogViewModel_StoreyShouldHaveAtLeastOneLevelAssigned_ValidationMessage);
        }

        private void AddLevel(LevelNode levelNode, bool isChecked)
        {
            var lvlVm = new LevelItemViewModel
            {
                Name = levelNode.Name,
                LevelNode = levelNode,
                Id = levelNode.Id,
                IsChecked = isChecked,
            };

            // Subscribed once per item, at the moment the item is created.
            lvlVm.PropertyChanged += OnLevelIsCheckedToggle;

            _levels.Add(lvlVm);
        }

        /// <summary>
        /// Reacts only to IsChecked changes, then revalidates all properties so the
        /// FakeSelectedItem rule updates.
        /// </summary>
        private void OnLevelIsCheckedToggle(object sender, PropertyChangedEventArgs e)
        {
            var levelItem = sender as LevelItemViewModel;
            if (levelItem != null && e.PropertyName == NameOf(() => levelItem.IsChecked))
            {
                ValidateAllProperties();
            }
        }
    }
}
