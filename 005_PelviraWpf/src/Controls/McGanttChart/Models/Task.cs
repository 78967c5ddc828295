using System;
using System.Collections.Generic;
using Pelvira.Wpf.ViewModels;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// A job of the schedule as the chart shows it: one row with its bar.
    /// </summary>
    public class Task : ViewModelBase
    {
        private string _name;
        private DateTime _start;
        private DateTime _finish;
        private double _completed;
        private double _duration;
        private TaskDurationType _durationType;

        public Task()
        {
            ChildrenIds = new List<uint>();
            FromDependencies = new List<Dependence>();
            ToDependencies = new List<Dependence>();
        }

        public uint Id { get; set; }

        public uint ParentId { get; set; }

        public List<uint> ChildrenIds { get; set; }

        public int Index { get; set; }

        public bool IsVisiable { get; set; }

        public TaskSchedulingType SchedulingType { get; set; }

        /// <summary>Links that start at this task.</summary>
        public List<Dependence> FromDependencies { get; private set; }

        /// <summary>Links that end at this task.</summary>
        public List<Dependence> ToDependencies { get; private set; }

        public string Name
        {
            get { return _name; }
            set { _name = value; NotifyPropertyChanged("Name"); }
        }

        public DateTime Start
        {
            get { return _start; }
            set { _start = value; NotifyPropertyChanged("Start"); }
        }

        public DateTime Finish
        {
            get { return _finish; }
            set { _finish = value; NotifyPropertyChanged("Finish"); }
        }

        public double Completed
        {
            get { return _completed; }
            set { _completed = value; NotifyPropertyChanged("Completed"); }
        }

        public double Duration
        {
            get { return _duration; }
            set { _duration = value; NotifyPropertyChanged("Duration"); }
        }

        public TaskDurationType DurationType
        {
            get { return _durationType; }
            set { _durationType = value; NotifyPropertyChanged("DurationType"); }
        }
    }
}
