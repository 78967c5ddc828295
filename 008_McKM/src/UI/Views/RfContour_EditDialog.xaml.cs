/*
 * Code-behind for a dialog window owned by a native parent window and bound to an
 * RfContour_DialogViewModel. The constructor restores the base font size, sets the owner and wires
 * the handlers; on close, the view model and the font size are written back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Pelvira.Wpf.AttachedProperties;
using McKM.UI.NewInterface;
using Pelvira.Wpf.Extensions;
using McKM.UI.Controls;
using McKM.UI.ViewModels;
using System.Windows.Interop;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira;
using Pelvira.Wpf;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using McKM.UI.NewInterface;

namespace McKM.UI.Views
{
	public partial class RfContour_EditDialog : KMWindow
	{
		#region Fields

		protected override McWindow.wmHostKeepFocus HostKeepFocusMessage => McWindow.wmHostKeepFocus.Ignore;
		protected override WindowPersistedParameters PersistedParameters => WindowPersistedParameters.Size | WindowPersistedParameters.Location | WindowPersistedParameters.FontSize | WindowPersistedParameters.FontFamily;

		#endregion

		#region Запуск диалогового окна модально во владельском потоке AutoCad

		public RfContour_EditDialog(IntPtr parentHandle, RfContour_DialogViewModel vm)
		{
			InitializeComponent();
			// Done before the view model is assigned; without a stored value the default base font
			// size stays.
			_LoadSettingsFromRegistry();
			var helper = new WindowInteropHelper(this);
			helper.Owner = parentHandle;

			DataContext = vm;

			Loaded += McWindow.CommonWindow_Loaded;

			// Fires on every close path, so settings are saved however the window ends.
			Closed += RfContour_EditDialog_Closed;
			ContentRendered += RfContour_EditDialog_ContentRendered;
		}

		#endregion

		#region LoadSettings

		private void _LoadSettingsFromRegistry()
		{
			if (KmDialogsUtils.ReadBaseFontSizeFromRegistry(out double baseFontSize))
				SetValue(FontSizeAssist.BaseFontSizeProperty, baseFontSize);
		}

		#endregion

		#region Write Settings

		private void RfContour_EditDialog_Closed(object? sender, EventArgs e)
		{
			if (DataContext is RfContour_DialogViewModel vm)
				vm.WritePropertiesToRegistry();
			// Written even if the DataContext is not the expected view model.
			KmDialogsUtils.WriteBaseFontSizeInRegistry((double)GetValue(FontSizeAssist.BaseFontSizeProperty));
		}

		#endregion

		#region ContentRendered

		private void RfContour_EditDialog_ContentRendered(object? sender, EventArgs e)
		   => Focus();

		#endregion

		private void ButtonOK_Click(object sender, RoutedEventArgs e)
		{
			IsClosedOnEnter = true;

			// A modal window closes by setting DialogResult to true; outside a modal loop that
			// assignment is invalid, so Close is called instead.
			if (ComponentDispatcher.IsThreadModal == true)
				DialogResult = true;
			else
				Close();
		}
	}
}
