/*
 * Binds a panel view model to a WPF control by setting the control's DataContext, so the control's
 * bindings resolve against that model.
 */
using Pelvira.Architecture.ViewModels;
using System.Windows.Controls;

namespace Pelvira.Architecture
{
    internal class AppPanelController : IAppPanelController
    {
        private readonly Control _appPanel;

        public AppPanelController(Control appPanel)
        {
            _appPanel = appPanel;
        }
        public void RefreshWith(AppPanelViewModel panelViewModel)
        {
            _appPanel.DataContext = panelViewModel;
        }
    }
}
