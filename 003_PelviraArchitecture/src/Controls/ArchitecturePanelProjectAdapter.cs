using System;
using System.Windows.Forms;

using Pelvira.Projects;

namespace Pelvira.Architecture.Controls
{
  /// <summary>
  ///   Реализация панели архитектурного приложения под обе версии МС (3.2, 4.х).
  /// </summary>
  internal class ArchitecturePanelProjectAdapter : IMgdProjectSubWindow
  {
    #region Private Fields

    private readonly ArchApp _app;
    private readonly ArchWpfControlHostBase _panel;
    private ArchWPFControl _archWpfControl;

    #endregion Private Fields

    #region Public Constructors

    /// <summary>
    /// The panel host may be null. In that case ArchPanel stays null and GetHandle returns
    /// IntPtr.Zero.
    /// </summary>
    public ArchitecturePanelProjectAdapter(ArchApp app)
    {
      this._app = app;
      this._panel = new ArchitecturePanelProvider().GetArchWpfControlHost();
      if (this._panel != null)
        this._archWpfControl = this._panel.GetArchAppPanel();
    }

    #endregion Public Constructors

    #region Public Properties

    /// <summary>
    /// Asked of the panel host again while it has none yet: the 2007 host makes its panel on
    /// first paint, after this adapter is made.
    /// </summary>
    public ArchWPFControl ArchPanel
    {
      get
      {
        if (this._archWpfControl == null && this._panel != null)
          this._archWpfControl = this._panel.GetArchAppPanel();
        return this._archWpfControl;
      }
    }

    #endregion Public Properties

    #region Public Methods

    public IntPtr GetHandle()
    {
      if (this._panel == null)
        return IntPtr.Zero;
      return this._panel.Handle;
    }

    /// <summary>
    /// No events are handled here; false is always returned.
    /// </summary>
    public bool OnEvent(int Event, object param1, object param2)
    {
      return false;
    }

    /// <summary>
    /// Any application type is accepted without effect.
    /// </summary>
    public bool SetApplicationType(string sAppType)
    {
      return true;
    }

    public bool SetProject(McProject project)
    {
      // Without an app the project is not converted and false is reported.
      if (this._app == null)
        return false;

      var solution = ArchApp.CreateArchSolutionFromMcProject(project);
      SetSolution(solution);
      return true;
    }

    /// <summary>
    /// Проинициализировать панель по открываемому солюшену.
    /// </summary>
    public void SetSolution(SolutionNode solution)
    {
      if (this._app == null)
        return;
      this._app.SetSolution(solution);
    }

    public bool UpdateProject()
    {
      if (_app == null)
        return false;
      _app.UpdateProject();
      return true;
    }

    /// <summary>
    /// Disposes the panel host only if it exists and has not already been disposed, so a second
    /// call does nothing.
    /// </summary>
    public void Dispose()
    {
      if (this._panel != null && !this._panel.IsDisposed)
        this._panel.Dispose();
    }

    #endregion Public Methods
  }
}
