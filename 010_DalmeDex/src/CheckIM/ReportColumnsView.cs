using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DalmeDex.CheckIM
{
    /// <summary>
    /// The columns of the report entries of a drawing: each column's width when shown and when
    /// hidden, and whether it is shown. The entry columns take their width from Widths.
    /// </summary>
    public class ReportColumnsView : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Dictionary<string, double> VisibleWidthDictionary { get; } = new Dictionary<string, double>();

        public Dictionary<string, double> HiddenWidthDictionary { get; } = new Dictionary<string, double>();

        public Dictionary<string, bool> VisibilityDictionary { get; } = new Dictionary<string, bool>();

        /// <summary>The width of each known column: its visible width when shown, its hidden one otherwise.</summary>
        public Dictionary<string, double> Widths
        {
            get
            {
                return VisibilityDictionary.Where(x => VisibleWidthDictionary.ContainsKey(x.Key) && HiddenWidthDictionary.ContainsKey(x.Key))
                    .ToDictionary(x => x.Key, x => x.Value ? VisibleWidthDictionary[x.Key] : HiddenWidthDictionary[x.Key]);
            }
        }

        public void ShowColumn(string name)
        {
            VisibilityDictionary[name] = true;
            NotifyWidthChanged();
        }

        public void HideColumn(string name)
        {
            VisibilityDictionary[name] = false;
            NotifyWidthChanged();
        }

        public void NotifyWidthChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Widths)));
        }
    }
}
