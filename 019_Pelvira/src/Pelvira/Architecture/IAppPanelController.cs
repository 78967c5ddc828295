using Pelvira.Architecture.ViewModels;

namespace Pelvira.Architecture
{
	/// <summary> Обозначает интерфейц панель управления стратегии представления проекта платформы мультикад </summary>
	internal interface IAppPanelController
	{
		/// <summary>
		/// Applies this controller's presentation strategy to the given panel.
		/// </summary>
		void RefreshWith(AppPanelViewModel panelViewModel);
	}
}
