
/*
 * Adapts the architecture's WPF SolutionControl to the project manager's sub-window interface: it
 * hosts the control, gives out its window handle, and hands projects and solutions to the ArchApp.
 */
using Pelvira.Projects;

namespace Pelvira.Architecture.Controls
{
    class ArchitecturePanelProjectAdapter : IMgdProjectSubWindow
    {
        private readonly Pelvira.Architecture.ArchApp _app;
        private readonly WpfHostControl<SolutionControl> _panel;
        private readonly SolutionControl _solutionControl;

        /// <summary>
        /// If the control has a property grid, it gets the shared left-side template selector.
        /// </summary>
        public ArchitecturePanelProjectAdapter(Pelvira.Architecture.ArchApp app)
        {
            _app = app;
            _panel = new WpfHostControl<SolutionControl>();
            _solutionControl = _panel.GetWpfElement();
            var ctrl = _solutionControl.PropertyGrid;
            if (ctrl != null)
            {
                ctrl.PropertyItemLeftSideControlTemplateSelector = CommonResourceDictionary.GetPropertyItemLeftSideControlTemplateSelector();
            }
        }

        public SolutionControl SolutionPanel { get { return _solutionControl; } }
        
        #region Implementation of IMgdProjectSubWindow
        public System.IntPtr GetHandle()
        {
            if (_panel == null) return System.IntPtr.Zero;
            return _panel.Handle;
        }

		public bool OnEvent(int Event, object param1, object param2)
		{
			return false;
		}

		public bool SetApplicationType(string sAppType)
        {
            return true;
        }

        /// <summary>
        /// Converts the project with ArchApp.CreateArchSolutionFromMcProject and gives the result
        /// to the app. Returns false without converting when no app was given.
        /// </summary>
        public bool SetProject(McProject project)
        {
            if (_app == null) return false;
            var solution = ArchApp.CreateArchSolutionFromMcProject(project);
            SetSolution(solution);
            return true;
        }

        public void SetSolution(SolutionNode solution)
        {
            if(_app == null) 
                return;
            _app.SetSolution(solution);
        }

        public bool UpdateProject()
        {
            if (_app == null) return false;
            _app.UpdateProject();
            return true;
        }

        #endregion

        /// <summary>
        /// Disposes the host control once; a second call finds it already disposed and does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (_panel != null && !_panel.IsDisposed) _panel.Dispose();
        }
    }
}
