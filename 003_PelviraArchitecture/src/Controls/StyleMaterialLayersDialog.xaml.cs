/*
 * Code-behind for the style material layers dialog, which asks its McWindow base to remember the
 * window's position and size and runs the inherited CommonWindow_Loaded handler once the window
 * has loaded.
 */
using System.Windows;
using System.Windows.Controls;
using Pelvira.Architecture.ViewModels;
using Pelvira.Wpf;
using Pelvira.Wpf.Extensions;


namespace Pelvira.Architecture.Controls
{
    /// <summary>
    /// Interaction logic for StyleMaterialLayersDialog.xaml
    /// </summary>
    public partial class StyleMaterialLayersDialog : McWindow
    {
        protected override WindowPersistedParameters PersistedParameters
        {
            // The two flags are combined with a bitwise OR, so position and size are both
            // restored.
            get { return WindowPersistedParameters.Position | WindowPersistedParameters.Size; }
        }
        
        public StyleMaterialLayersDialog()
        {
            InitializeComponent();
            // The handler is attached after InitializeComponent, so the XAML content already
            // exists when it runs.
            this.Loaded += CommonWindow_Loaded;
        }
    }
}
