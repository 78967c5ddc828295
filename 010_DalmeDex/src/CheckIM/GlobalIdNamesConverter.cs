using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace DalmeDex.CheckIM
{
    /// <summary>
    /// The objects of a report entry as the report lists them: each GlobalId with the name of its
    /// node in the IFC panel's drawing (the GlobalId where the node is not loaded).
    /// </summary>
    public class GlobalIdNamesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var docRep = Initializer.IfcPanelInstance != null ? Initializer.IfcPanelInstance.GetActiveDocRep() : null;
            return (value as IEnumerable<string> ?? new string[0]).Select(globalId => new KeyValuePair<string, string>(globalId,
                docRep != null && docRep.GlobalIdsWithIfcNodeReps.ContainsKey(globalId) ? docRep.GlobalIdsWithIfcNodeReps[globalId].Name : globalId)).ToList();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
