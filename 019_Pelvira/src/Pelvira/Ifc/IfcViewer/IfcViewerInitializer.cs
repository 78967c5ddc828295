/*
 * Connects the IFC viewer to the host's extension lifecycle. Initialize creates the app and
 * registers it for global events. InitializeUI builds the panel form and view models and adds the
 * IFC tab. Terminate removes the tab and unregisters the app. All three return at once unless the
 * application is BDSmart or the platform is BimManualPlatform. The static IfcViewerApp is what the
 * commands use; it is null until Initialize runs and again after TerminateCore, and InitializeUI
 * does nothing while it is null.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture;
using Pelvira.Architecture.ViewModels;
using Pelvira.Ifc.IfcViewer.Controls;
using Pelvira.Ifc.IfcViewer.ViewModels;
using Pelvira.Ifc.IfcViewer.ViewModels.Commands;
using Pelvira.Runtime;
using System.Windows.Threading;

namespace Pelvira.Ifc.IfcViewer
{
  internal class IfcViewerInitializer : IUIExtensionApplication
  {
    public static IfcViewerApp IfcViewerApp { get; internal set; }
    internal static IfcViewerForm IfcViewerForm { get; private set; }

    public static Dispatcher UiDispatcher { get; private set; }

    public static string IfcViewerTabName = "IFC";

    public void Initialize()
    {
      // The resource culture is set even when no panel is needed.
      IfcViewerResources.Culture = McContext.GetCulture();

      if (!NeedIfcViewerPanel())
        return;

      var app = new IfcViewerApp { McIfcEntityFactory = new McIfcEntityFactory() };
      InitializeCore(app);
      // An activation is sent for the working document, so the app builds a solution for a
      // document that existed before the app was registered.
      Pelvira.DatabaseServices.McDocument doc = Pelvira.DatabaseServices.McDocument.WorkingDocument;
      if (doc != null)
        GlobalEventsToAppAdapter.Instance.OnDocumentActivated(new Architecture.Document(doc));
    }

    internal void InitializeCore(IfcViewerApp app)
    {
      IfcViewerInitializer.IfcViewerApp = app;
      GlobalEventsToAppAdapter.Instance.RegisterApp(app);
    }

    public void InitializeUI()
    {
      if (!NeedIfcViewerPanel())
        return;

      if (IfcViewerApp != null)
      {
        InitializeUICore();

        var tabManager = McContext.GetTabManager();
		tabManager?.Add(IfcViewerForm, IfcViewerInitializer.IfcViewerTabName, IfcViewerInitializer.IfcViewerTabName, McContext.MainIcon);

        // The active document becomes current only after the panel and its view models exist.
        var doc = DatabaseServices.McDocument.ActiveDocument;
        if (doc != null)
        {
          IfcViewerApp.CurrentDocument = new Document(doc);
        }
      }
    }

    #region Implementation Helpers

    public void InitializeUICore()
    {
      IfcViewerForm = new IfcViewerForm();
      var ifcViewerPanel = IfcViewerForm.IfcViewerPanel;

      // With no panel, UiDispatcher keeps its earlier value, yet InitializeIfcUi still runs with a
      // controller around the null panel.
      if (ifcViewerPanel != null)
        UiDispatcher = ifcViewerPanel.Dispatcher;

      IfcViewerApp.InitializeIfcUi(
        new AppPanelController(ifcViewerPanel),
        CreateIfcPanelViewModel());
    }

    public void Terminate()
    {
      if (!NeedIfcViewerPanel())
        return;

      var tabManager = McContext.GetTabManager();
      // With no tab manager the method returns before TerminateCore, so the app stays registered.
      if (tabManager == null)
      {
        McContext.DebugOutputMessage("Error accessing IMcTabManager during removing IFCViewer Panel.", 
          McContext.DebugMessageTypeEnum.Error);
        return;
      }

      if (IfcViewerForm != null)
      {
        // The form is disposed and cleared only when the tab was removed; otherwise it is kept and
        // an error is logged, and TerminateCore runs in both cases.
        var result = tabManager.Remove(IfcViewerForm);
        if(result)
        {
          IfcViewerForm.Dispose();
          IfcViewerForm = null;
        }
        else
		{
          McContext.DebugOutputMessage("Error removing IFCViewer Panel from IMcTabManager.", 
          McContext.DebugMessageTypeEnum.Error);
        }
	  }

      TerminateCore();
    }

    public void TerminateCore()
    {
      GlobalEventsToAppAdapter.Instance.UnregisterApp(IfcViewerApp);

      IfcViewerApp = null;
    }

    private AppPanelViewModel CreateIfcPanelViewModel()
    {
      // The same command instance is both MainCommand and the first item in Commands.
      var ifcView3DCmd = new IfcView3DCommand(IfcViewerApp);

      var ifcPanelViewModel = new AppPanelViewModel
      {
        MainCommand = ifcView3DCmd
      };
      ifcPanelViewModel.Commands.Add(ifcView3DCmd);
      ifcPanelViewModel.Commands.AddEndAlignedItem(null);
      ifcPanelViewModel.Commands.AddEndAlignedItem(new IfcTreeModeComboBoxCommandItem(ifcPanelViewModel, IfcViewerApp));
      ifcPanelViewModel.Commands.AddEndAlignedItem(new TreeGroupingConfigurationCommandItem(ifcPanelViewModel, IfcViewerApp));
      ifcPanelViewModel.Commands.AddEndAlignedItem(new IfcImportSettingsCommand(IfcViewerApp));
      return ifcPanelViewModel;
    }

    private bool NeedIfcViewerPanel()
    {
      // This single condition decides whether Initialize, InitializeUI and Terminate do anything.
      return (McContext.ApplicationID == ApplicationID.BDSmart
        || McContext.PlatformID == PlatformID.BimManualPlatform);
    }

    #endregion
	}
}
