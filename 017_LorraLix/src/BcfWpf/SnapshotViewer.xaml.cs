using System.Windows;
using LorraLix.BcfWpf.BcfInterfaces;
using System.Windows.Controls;
using Microsoft.Win32;
using BcfWpf;
using System.Windows.Input;
using LorraLix.Properties;

namespace BcfWpf {
	/// <summary>
	/// Interaction logic for SnapshotViewer.xaml
	/// </summary>
	public partial class SnapshotViewer : Window {

        /// <summary>
        /// Constructor to display a single snapshot in fullscreen
        /// </summary>
        /// <param name="snapshotView">Snapshot to display</param>
        public SnapshotViewer(SnapshotView snapshotView) {
            InitializeComponent();
            Title = LorraLix.Properties.Resources.IDS_FULLSCREEN_VIEW;
            // The window opens maximized so the snapshot fills the screen.
            WindowState = WindowState.Maximized;
            image.Source = snapshotView.Image;
            // Escape is the only key this window handles, and it closes the window.
            KeyDown += SnapshotViewer_KeyDown;
        }

        /// <summary>
        /// Callback to close window if user presses ESC key
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e">KeyEventArgs to detect which key was pressed</param>
        private void SnapshotViewer_KeyDown(object sender, KeyEventArgs e) {
            if(e.Key == Key.Escape) {
                Close();
            }
        }
    }
}
