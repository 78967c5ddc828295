using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Pelvira.Projects;
using McKM.ProjectManager.ViewModels;
using McKM.UI.Views;

namespace McKM.UI
{
    /// <summary>
    /// The project manager's tab of the host's project side bar (the "TCM" project): the panel
    /// (KmProjectManagerTab) in a WinForms host that the side bar embeds by its handle, over the
    /// view model of the side bar's project, shown anew when the project changes. Its fields name
    /// no WPF type and its WPF host is made only when shown, so KmMain can make it where the host
    /// has a side bar (under Mono too).
    /// </summary>
    public class KmProjectManagerTabHost : IMgdProjectSubWindow
    {
        private Control m_host;
        private object m_viewModel;

        /// <summary>The WinForms host of the panel, made when the side bar first shows the tab.</summary>
        private Control Host
        {
            get { return m_host ?? (m_host = new ElementHost { Dock = DockStyle.Fill }); }
        }

        /// <summary>Adds the tab to the side bar.</summary>
        public static void AddTo(McProjectCtrl sideBar)
        {
            sideBar.SetSubWindow(McProjectManager.Root_TCM, new KmProjectManagerTabHost());
        }

        public IntPtr GetHandle()
        {
            return Host.Handle;
        }

        public bool OnEvent(int Event, object param1, object param2)
        {
            return false;
        }

        public bool SetApplicationType(string sAppType)
        {
            return true;
        }

        /// <summary>Shows the project: a view model of it in a new panel.</summary>
        public bool SetProject(McProject Project)
        {
            KmProject kmProject = KmProject.GetProject(Project);
            if (kmProject == null)
                return false;
            var viewModel = new KmProjectManagerViewModel(kmProject);
            m_viewModel = viewModel;
            ((ElementHost)Host).Child = new KmProjectManagerTab(viewModel);
            return true;
        }

        /// <summary>Shows the project anew (after a command of the project manager changed it).</summary>
        public bool UpdateProject()
        {
            var viewModel = m_viewModel as KmProjectManagerViewModel;
            if (viewModel == null)
                return false;
            viewModel.Synchronize();
            (((ElementHost)m_host).Child as KmProjectManagerTab)?.RestoreKeyboardFocus();
            return true;
        }
    }
}
