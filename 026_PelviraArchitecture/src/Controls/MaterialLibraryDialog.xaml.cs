using System.Windows.Input;
using Pelvira.Wpf;
using Pelvira.Wpf.Extensions;
using Pelvira.Wpf.ViewModels;
using System.Windows;
using System.Windows.Controls;
using Pelvira.AplicationServices;
using Pelvira.Architecture.ViewModels;

namespace Pelvira.Architecture.Controls
{
	/// <summary>
	/// Диалог выбора материала из библиотеки
	/// </summary>
	public partial class MaterialLibraryDialog : McWindow
	{
		/// <summary>
		/// Создает новый экземпляр
		/// </summary>
		public MaterialLibraryDialog()
		{
			this.InitializeComponent();
		}

		protected override WindowPersistedParameters PersistedParameters
		{
			get
			{
				// Window position, visibility and size are persisted between openings.
				return WindowPersistedParameters.Position | WindowPersistedParameters.Visibility | WindowPersistedParameters.Size;
			}
		}

		/// <summary>
		/// Открывает диалог редактирования штриховки выбранной строки материала
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MaterialHatchEditButton_Click(object sender, RoutedEventArgs e)
		{
			var materialLibraryVm = this.DataContext as MaterialLibraryDialogViewModel;
			if(materialLibraryVm != null)
			{
				materialLibraryVm.EditSelectedMaterialHatch(sender);
			}
		}

		/// <summary>
		/// Focusing any control in a row, such as the "..." button, selects that row first. This
		/// way EditSelectedMaterialHatch acts on the row that was clicked.
		/// </summary>
		protected void SelectCurrentItem(object sender, KeyboardFocusChangedEventArgs e)
		{
			var item = (ListViewItem)sender;
			if (item != null) item.IsSelected = true;
		}

	}
}
