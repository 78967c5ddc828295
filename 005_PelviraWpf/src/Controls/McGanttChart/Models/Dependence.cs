using Pelvira.Wpf.ViewModels;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// Link between two tasks of a schedule variant, with its delay.
    /// </summary>
    public class Dependence : ViewModelBase
    {
        private double _delayDuration;
        private TaskDurationType _delayDurationUnit;

        public Dependence(uint from, uint to, DependenceType dependenceType, double delayDuration, TaskDurationType delayDurationUnit)
        {
            From = from;
            To = to;
            DependenceType = dependenceType;
            _delayDuration = delayDuration;
            _delayDurationUnit = delayDurationUnit;
        }

        public uint From { get; private set; }

        public uint To { get; private set; }

        public DependenceType DependenceType { get; private set; }

        public double DelayDuration
        {
            get { return _delayDuration; }
            set { _delayDuration = value; NotifyPropertyChanged("DelayDuration"); }
        }

        public TaskDurationType DelayDurationUnit
        {
            get { return _delayDurationUnit; }
            set { _delayDurationUnit = value; NotifyPropertyChanged("DelayDurationUnit"); }
        }
    }
}
