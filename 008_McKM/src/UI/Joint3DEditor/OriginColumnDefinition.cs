using System.Windows;
using System.Windows.Controls;

namespace McKM.UI.Joint3DEditor
{
    /// <summary>
    /// A column of the joint editor that shows a panel: OriginWidth is the width the panel opens
    /// with, which the editor adds to its own width when the panel is shown.
    /// </summary>
    public class OriginColumnDefinition : ColumnDefinition
    {
        public GridLength OriginWidth { get; set; }
    }
}
