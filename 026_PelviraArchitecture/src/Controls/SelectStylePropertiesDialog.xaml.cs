/*
 * Code-behind for a WPF dialog that loads its XAML content and picks the flags combined for its
 * base window's persisted parameters.
 */
using System.Windows;
using System.Windows.Controls;

using Pelvira;

using Pelvira.Wpf;
using Pelvira.Wpf.Extensions;

namespace Pelvira.Architecture.Controls
{
	/// <summary>
	/// Interaction logic for SelectStylePropertiesDialog.xaml
	/// </summary>
	public partial class SelectStylePropertiesDialog : McWindow
	{
		public SelectStylePropertiesDialog()
		{
			InitializeComponent();

			// Subscribing after InitializeComponent leaves the Loaded handler to run once the
			// window's content is built.
			Loaded += CommonWindow_Loaded;
		}

		/// <summary>
		/// Size, position and maximized state are the flags combined here.
		/// </summary>
		protected override WindowPersistedParameters PersistedParameters => WindowPersistedParameters.Size | WindowPersistedParameters.Position | WindowPersistedParameters.Maximized;
	}
}
