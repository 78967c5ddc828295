/*
 * Code-behind for a window that builds its XAML-defined content, attaches CommonWindow_Loaded to
 * its Loaded event, and tells its McWindow base to persist only the window's size and position.
 */
#region Using directives
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Pelvira.Architecture.ViewModels;
using Pelvira;
#endregion

namespace Pelvira.Architecture.Controls
{
	/// <summary>
	/// Interaction logic for SelectStylePropertiesDialog.xaml
	/// </summary>
	public partial class SelectStylePropertiesDialog : Pelvira.Wpf.McWindow
	{
        #region Constructors
		public SelectStylePropertiesDialog()
		{
			this.InitializeComponent();

            Loaded += CommonWindow_Loaded;
        }

        #endregion 
        #region Properties

        /// <summary>
        /// The flags are combined with bitwise OR; unlike the slab edit window, focus is not
        /// persisted here.
        /// </summary>
        protected override Pelvira.Wpf.Extensions.WindowPersistedParameters PersistedParameters 
        {
            get { return Pelvira.Wpf.Extensions.WindowPersistedParameters.Size | Pelvira.Wpf.Extensions.WindowPersistedParameters.Position; }
        }

        #endregion 
	}
}
