/*
 * Code-behind for a dialog window that builds its content from XAML and reports only position and
 * size to its McWindow base as persisted parameters.
 */
using System.Windows;
using Pelvira.Wpf;
using Pelvira.Wpf.Extensions;
using Xbim.Ifc4.Interfaces;

namespace Pelvira.Ifc.IfcViewer.Controls
{
    /// <summary>
    /// Interaction logic for TreeGroupingConfigurationDialog.xaml
    /// </summary>
    public partial class TreeGroupingConfigurationDialog : McWindow
    {

        public TreeGroupingConfigurationDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The bitwise OR combines both flags, so any flag not named here is left out.
        /// </summary>
        protected override WindowPersistedParameters PersistedParameters => WindowPersistedParameters.Position | WindowPersistedParameters.Size;

    }
}
