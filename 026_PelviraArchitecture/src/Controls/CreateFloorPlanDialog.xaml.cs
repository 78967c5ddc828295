#region Using directives


using System.Windows;
using System.Windows.Controls;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.Wpf;
using Pelvira.Wpf.Extensions;

#endregion

namespace Pelvira.Architecture.Controls
{
    /// <summary>
    /// Логика взаимодействия для CreateFloorPlanDialog.xaml
    /// </summary>
    public partial class CreateFloorPlanDialog : McWindow
    {
        /// <summary>
        /// The shared loaded handler from McWindow is attached here, so it runs each time this
        /// dialog loads.
        /// </summary>
        public CreateFloorPlanDialog()
        {
            InitializeComponent();

            this.Loaded += McWindow.CommonWindow_Loaded;
        }

        /// <summary>
        /// Closes the dialog as confirmed only while the view model breaks none of its rules (a
        /// plan needs a name).
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            var validating = DataContext as System.ComponentModel.IDataErrorInfo;
            if (validating != null && !string.IsNullOrEmpty(validating.Error))
                return;
            DialogResult = true;
        }

        /// <summary>
        /// Position and size are both persisted, so the dialog reopens where and how large it was
        /// last left.
        /// </summary>
        protected override WindowPersistedParameters PersistedParameters
        {
            get { return WindowPersistedParameters.Position | WindowPersistedParameters.Size; }
        }
    }
}
