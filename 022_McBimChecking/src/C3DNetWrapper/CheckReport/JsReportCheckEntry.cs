using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace McBimChecking.C3DNetWrapper.CheckReport
{
    /// <summary>
    /// Запись проверки: результат (значение, расстояние, "True"/"False" ...) и GlobalId объектов
    /// левой и правой групп
    /// </summary>
    public class JsReportCheckEntry : INotifyPropertyChanged
    {
        private bool m_isResolved;

        /// <summary>
        /// A group that is not given is empty, so readers of the report can walk both groups.
        /// </summary>
        public JsReportCheckEntry(string output, List<string> leftObjects, List<string> rightObjects)
        {
            Output = output;
            LeftObjects = leftObjects ?? new List<string>();
            RightObjects = rightObjects ?? new List<string>();
        }

        public string Output { get; set; }

        public List<string> LeftObjects { get; }

        public List<string> RightObjects { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Whether the user took the entry as resolved in the rules panel; resolving dates it.
        /// </summary>
        public bool IsResolved
        {
            get { return m_isResolved; }
            set
            {
                if (m_isResolved != value)
                {
                    m_isResolved = value;
                    ResolveDate = value ? DateTime.Now : null;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsResolved)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ResolveDate)));
                }
            }
        }

        public DateTime? ResolveDate { get; set; }

        /// <summary>The user's note on the entry.</summary>
        public string Note { get; set; }
    }
}
