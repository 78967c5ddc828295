using Pelvira.Wpf.ViewModels;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// The delay of a link as the user types it ("2 d"): the text must read as a duration.
    /// </summary>
    public class McsDelayDependenceDialogViewModel : ValidatingViewModel
    {
        private string _durationString;
        private double _duration;
        private TaskDurationType _durationUnit;

        public McsDelayDependenceDialogViewModel()
        {
            AddPropertyValidationRule(() => DurationString, () => !IsDurationRead, Mapiwpf.Properties.Resources.DelayDurationInvalid);
        }

        public string DurationString
        {
            get { return _durationString; }
            set
            {
                _durationString = value;
                IsDurationRead = ScheduleDurationHelper.Instance.ParseDurationString(value, out _duration, out _durationUnit);
                NotifyPropertyChanged("DurationString");
            }
        }

        public bool IsDurationRead { get; private set; }

        public double Duration
        {
            get { return _duration; }
        }

        public TaskDurationType DurationUnit
        {
            get { return _durationUnit; }
        }

        public void SetDurationString(string durationString)
        {
            DurationString = durationString;
        }
    }
}
