/*
 * Settings dialog for group specification headers, bound to GroupSpecHeadersDialogViewModel and
 * owned by a native window handle. The constructor builds the title, and the window takes focus
 * once its content is first rendered. OK closes it with DialogResult true when it is modal, or
 * closes it directly otherwise.
 */
using McKM.Resources;
using McKM.UI.ViewModels;
using System;
using System.Text;
using System.Windows;
using System.Windows.Interop;

namespace McKM.UI.Views
{
	public partial class GroupSpecHeadersDialog
	{
		/// <summary>
		/// A null or empty title leaves only Strings.SpecificationsSettings; "Walls" gives "Walls -
		/// " followed by that string.
		/// </summary>
		public GroupSpecHeadersDialog(IntPtr parentHandle, GroupSpecHeadersDialogViewModel dialogViewModel, string strDialogTitle)
		{
			this.InitializeComponent();

			m_DialogVM = dialogViewModel;

			this.DataContext = m_DialogVM;

			WindowInteropHelper wih = new WindowInteropHelper(this);
			wih.Owner = parentHandle;

			StringBuilder sb = new StringBuilder();
			if (String.IsNullOrEmpty(strDialogTitle) == false)
			{
				sb.Append(strDialogTitle);
				sb.Append(" - ");
			}
			sb.Append(Strings.SpecificationsSettings);
			this.Title = sb.ToString();

			this.Loaded += Pelvira.Wpf.McWindow.CommonWindow_Loaded;
			this.ContentRendered += OnContentRendered;
		}

		/// <summary>
		/// Location and size are persisted.
		/// </summary>
		protected override Pelvira.Wpf.Extensions.WindowPersistedParameters PersistedParameters => Pelvira.Wpf.Extensions.WindowPersistedParameters.Location |
																								   Pelvira.Wpf.Extensions.WindowPersistedParameters.Size |
																								   Pelvira.Wpf.Extensions.WindowPersistedParameters.Location |
																								   Pelvira.Wpf.Extensions.WindowPersistedParameters.Size;

		/// <summary>
		/// Focus is requested after the first render.
		/// </summary>
		private void OnContentRendered(object sender, EventArgs e)
		{
			Focus();
		}

		/// <summary>
		/// Setting DialogResult is allowed only when the thread is modal, so a modeless window is
		/// closed directly.
		/// </summary>
		private void ButtonOK_Click(object sender, RoutedEventArgs e)
		{
			IsClosedOnEnter = true;
			if (System.Windows.Interop.ComponentDispatcher.IsThreadModal == true)
				DialogResult = true; // Возвращение положительного значения
			else
				this.Close();
		}

		private GroupSpecHeadersDialogViewModel m_DialogVM;
	}
}
