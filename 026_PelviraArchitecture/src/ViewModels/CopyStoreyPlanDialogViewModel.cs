namespace Pelvira.Architecture.ViewModels
{
    using System.Collections.Generic;
    using Pelvira.Architecture.Controls.CreateStoreyPlanValidationRules;
    using Pelvira.Architecture.Properties;
    using Pelvira.Wpf.ViewModels;

    /// <summary>
    /// Dialog state for copying a storey plan: the new plan name and the name of the target storey.
    /// </summary>
    internal class CopyStoreyPlanDialogViewModel : ValidatingViewModel
    {
        private string _storeyPlanName;
        private readonly List<string> _storeys = new List<string>();
        private string _selectItem = string.Empty;

        public CopyStoreyPlanDialogViewModel(StoreyPlanNode storeyPlan)
        {
            StoreyPlan = storeyPlan;
            var storeys = storeyPlan.Building.Storeys;
            // The storey list holds names only, taken once at construction; storeys added later
            // are not shown.
            foreach (StandardStoreyNode storey in storeys)
            {
                _storeys.Add(storey.Name);
            }
            InitValidationRules();


        }
        
        public string StoreyPlanName
        {
            get
            {
                return _storeyPlanName;
            }
            set
            {
                if (_storeyPlanName != value)
                {
                    _storeyPlanName = value;
                    NotifyPropertyChanged(() => StoreyPlanName);
                }
            }
        }

        /// <summary>
        /// Holds a storey name, not a node; a name not in the list leads to a new storey being
        /// created when copying.
        /// </summary>
        public string SelectedItem
        {
            get
            {
                return _selectItem;
            }
            // Raises change notification on every set, even when the value is unchanged.
            set
            {
                _selectItem = value;
                NotifyPropertyChanged(() => SelectedItem);
            }
        }

        public ICollection<string> Storeys
        {
            get { return _storeys; }
        }

        public StoreyPlanNode StoreyPlan
        {

            get;
            set;
        }

        /// <summary>
        /// Compares by name, so two different storeys sharing a name count as the same storey.
        /// </summary>
        public bool IsSameStoreyCopy
        {
            get
            {
                if (StoreyPlan.Storey.Name == SelectedItem)
                {
                    return true;
                }
                return false;
            }
        }

        public void InitSelection()
        {
            SelectedItem = StoreyPlan.Storey.Name;
        }
        
        /// <summary>
        /// The only rule is that the plan name must not be empty; the storey selection is not
        /// validated.
        /// </summary>
        private void InitValidationRules()
        {
            AddPropertyValidationRule(() => StoreyPlanName, () =>
            {
                if (!Pelvira.Util.IsEmpty(StoreyPlanName))
                {
                    return null;
                }

                return Resources.NameShouldBeProvided_ValidationMessage;
            });
        }
    }
}
