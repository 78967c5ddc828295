namespace Pelvira.Wpf.ViewModels
{
    /// <summary>
    /// View model of a dialog whose view reports its validation errors: McWindow pushes its error
    /// state into ViewHasValidationErrors.
    /// </summary>
    public abstract class ValidatingViewModel : ViewModelBase
    {
        private bool _viewHasValidationErrors;

        public bool ViewHasValidationErrors
        {
            get { return _viewHasValidationErrors; }
            set
            {
                if (_viewHasValidationErrors == value)
                    return;
                _viewHasValidationErrors = value;
                NotifyPropertyChanged(nameof(ViewHasValidationErrors));
                OnViewHasValidationErrorsChanged();
            }
        }

        protected virtual void OnViewHasValidationErrorsChanged()
        {
        }
    }
}
