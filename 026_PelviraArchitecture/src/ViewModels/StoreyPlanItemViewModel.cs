/*
 * Wraps one StoreyPlanNode for display in the dialog's list of plans. It reads the id, name,
 * storey id and a two-line tooltip from the node on each access, and holds a background brush and
 * an even-storey flag that its creator sets.
 */
using System;
using System.Windows.Media;
using Pelvira.Wpf.ViewModels;

namespace Pelvira.Architecture.ViewModels
{
    internal class StoreyPlanItemViewModel : ViewModelBase
    {
        #region Private Fields

        private readonly StoreyPlanNode _storeyPlan;

        #endregion Private Fields

        #region Constructors and Destructors

        public StoreyPlanItemViewModel(StoreyPlanNode storeyPlan)
        {
            this._storeyPlan = storeyPlan;
        }

        #endregion Constructors and Destructors

        #region Public Properties

        /// <summary>
        /// A plain auto-property: setting it raises no change notification from this class.
        /// </summary>
        public SolidColorBrush BackgroundBrush { get; set; }

        public Guid Id
        {
            get
            {
                return this._storeyPlan.Id;
            }
        }

        public StoreyPlanNode StoreyPlan
        {
            get
            {
                return this._storeyPlan;
            }
        }

        public string Name
        {
            get
            {
                return this._storeyPlan.Name;
            }
        }

        public Guid StoreyId
        {
            get
            {
                return this._storeyPlan.Storey.Id;
            }
        }

        public string ToolTip
        {
            get
            {
                // Storey name and plan name separated by a line break, for example "S\nP" for
                // storey S and plan P.
                return string.Format("{0}\n{1}", this._storeyPlan.Storey.Name, this._storeyPlan.Name);
            }
        }

        /// <summary>
        /// ObjectsStoreyPlanOcurrenceDialogViewModel sets this from the parity of the storey's
        /// rank, so it alternates per storey rather than per plan.
        /// </summary>
        public bool IsEvenStorey
        {
            get;
            set;
        }

        #endregion Public Properties
    }
}
