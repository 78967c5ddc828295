/*
 * Holds the state of the copy storey plan dialog: a name for the copy, the storey names of the
 * plan's building, and the storey chosen as the target. The storey list is filled once in the
 * constructor, and InitSelection preselects the plan's own storey. IsSameStoreyCopy tells whether
 * the chosen target is that same storey.
 */
using System.Collections.Generic;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.Extensions;

namespace Pelvira.Architecture.ViewModels
{
    /// <summary>
    /// A ViewModel for the "copy storey plan" dialog.
    /// </summary>
    internal class CopyStoreyPlanDialogViewModel : ValidatingViewModel
    {
        private string _storeyPlanName;
        private readonly List<string> _storeys = new List<string>();
        /// <summary>
        /// Starts as an empty string rather than null until InitSelection or the view sets it.
        /// </summary>
        string _selectItem = string.Empty;

        public CopyStoreyPlanDialogViewModel(StoreyPlanNode storeyPlan)
        {
            StoreyPlan = storeyPlan;

            IStoreyCollection storeyCorllection = storeyPlan.Building.Storeys;

            // Names are copied at construction, so storeys added to the building later do not
            // appear in this list.
            foreach (var storey in storeyCorllection)
            {
                _storeys.Add(storey.Name);
            }
            // Init validation rules.
            InitValidationRules();
        }

        public string StoreyPlanName
        {
            get { return _storeyPlanName; }
            set
            {
                if (_storeyPlanName != value)
                {
                    _storeyPlanName = value;
                    NotifyPropertyChanged(() => StoreyPlanName);
                }
            }
        }

        public string SelectedItem
        {
            get { return _selectItem; }
            set
            {
                // Unlike StoreyPlanName, notification is raised even when the value is unchanged.
                _selectItem = value;
                NotifyPropertyChanged(() => SelectedItem);
            }
        }
        /// <summary>
        /// Все эажи
        /// </summary>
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
        /// Compares storeys by name only, and raises no change notification of its own when
        /// SelectedItem changes.
        /// </summary>
        public bool IsSameStoreyCopy
        {
            get
            {
                if (StoreyPlan.Storey.Name == SelectedItem)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public void InitSelection()
        {
            SelectedItem = StoreyPlan.Storey.Name;
        }
        /// <summary>
        /// Validates the name.
        /// </summary>
        private void InitValidationRules()
        {
            // StoreyPlanName is invalid when Util.IsEmpty reports it empty; returning null means
            // valid.
            AddPropertyValidationRule(() => StoreyPlanName, () =>
            {
                if (Util.IsEmpty(StoreyPlanName)) return Properties.Resources.NameShouldBeProvided_ValidationMessage;
                return null;
            });
        }
    }
}
