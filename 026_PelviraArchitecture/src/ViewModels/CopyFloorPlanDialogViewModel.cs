/*
 * Holds the state of the dialog that copies a floor plan: the new plan name, the storey names to
 * choose from, and the chosen storey. Storey names are read from the plan's building once, at
 * construction. InitSelection should be called before the dialog is shown, so that the source
 * storey starts out selected. The validation rule added in the constructor rejects an empty plan
 * name.
 */
namespace Pelvira.Architecture.ViewModels
{
    using System.Collections.Generic;
    using Pelvira.Architecture.Properties;
    using Pelvira.Wpf.ViewModels;

    /// <summary>
    /// Dialog state for copying a floor plan: the new plan name and the name of the target storey.
    /// </summary>
    internal class CopyFloorPlanDialogViewModel : ValidatingViewModel
    {
        private string _floorPlanName;
        /// <summary>
        /// This is a snapshot of the names. Storeys added to the building later do not appear in
        /// it.
        /// </summary>
        private readonly List<string> _storeys = new List<string>();
        /// <summary>
        /// Starts as an empty string, not null, until InitSelection or the view sets it.
        /// </summary>
        private string _selectItem = string.Empty;

        public CopyFloorPlanDialogViewModel(FloorPlanNode floorPlan)
        {
            FloorPlan = floorPlan;
            var storeys = floorPlan.Building.Storeys;
            foreach (StandardStoreyNode storey in storeys)
            {
                _storeys.Add(storey.Name);
            }
            InitValidationRules();


        }
        
        public string FloorPlanName
        {
            get
            {
                return _floorPlanName;
            }
            set
            {
                if (_floorPlanName != value)
                {
                    _floorPlanName = value;
                    NotifyPropertyChanged(() => FloorPlanName);
                }
            }
        }

        public string SelectedItem
        {
            get
            {
                return _selectItem;
            }
            set
            {
                // Unlike FloorPlanName, this setter raises the change notification even when the
                // value is the same.
                _selectItem = value;
                NotifyPropertyChanged(() => SelectedItem);
            }
        }

        public ICollection<string> Storeys
        {
            get { return _storeys; }
        }

        public FloorPlanNode FloorPlan
        {

            get;
            set;
        }

        /// <summary>
        /// Compares storey names exactly. For example, if the source storey is "1" and "1" is
        /// selected, the copy goes to the same storey.
        /// </summary>
        public bool IsSameStoreyCopy
        {
            get
            {
                if (FloorPlan.Storey.Name == SelectedItem)
                {
                    return true;
                }
                return false;
            }
        }

        public void InitSelection()
        {
            SelectedItem = FloorPlan.Storey.Name;
        }
        
        private void InitValidationRules()
        {
            // The rule returns null when the name is valid and a message otherwise. A name for
            // which IsEmpty is true, such as an unset one, gives the message.
            AddPropertyValidationRule(() => FloorPlanName, () =>
            {
                if (!Pelvira.Util.IsEmpty(FloorPlanName))
                {
                    return null;
                }

                return Resources.NameShouldBeProvided_ValidationMessage;
            });
        }
    }
}
