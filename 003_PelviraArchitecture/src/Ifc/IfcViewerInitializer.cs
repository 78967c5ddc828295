/*
 * Adds the IFC tab to the host and wires a shared IfcViewerApp into it at start-up, and removes
 * the tab at shutdown, but only when NeedIfcViewerPanel returns true. The app and the panel are
 * held in static fields, and setup runs only while IfcViewerApp is still null. A missing tab
 * manager is reported through ErrorManager and aborts either step.
 */
using System;
using Pelvira.AplicationServices;
using Pelvira.Architecture;
using Pelvira.Architecture.Ifc.ViewModels;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.ViewModels;
using Pelvira.Architecture.Controls;
using Pelvira.Architecture.Ifc.Controls;


namespace Pelvira.Architecture.Ifc
{
    class IfcViewerInitializer
    {
        public static string IfcViewerTabName = "IFC";

        /// <summary>
        /// Shared instance; ARRoot.App is reused when it already is an IfcViewerApp, otherwise a
        /// new one is created.
        /// </summary>
        public static IfcViewerApp IfcViewerApp;

        private static IfcViewerForm _IfcViewerPanel;

        public void InitializeUi(ArchInitializer archInitializer)
        {
            if (!NeedIfcViewerPanel())
                return;
            McTabManager mcTabManager = McContext.GetTabManager();
            if (mcTabManager == null)
            {
                ErrorManager.OutputMessage("Error accessing IMcTabManager during adding IFCViewer Panel.", true);
                return;
            }
            if (IfcViewerApp == null)
            {
                _IfcViewerPanel = new IfcViewerForm();
                mcTabManager.Add(_IfcViewerPanel, IfcViewerTabName, IfcViewerTabName, McContext.MainIcon);

                IfcViewerApp = ARRoot.App as IfcViewerApp ?? new IfcViewerApp();
                IfcViewerApp.McIfcEntityFactory = new McIfcEntityFactory();

                // The panel controller wraps the form's inner IfcViewerPanel, and the global
                // events are routed to the app only after its UI is initialised.
                IfcViewerApp.InitializeIfcUi(new AppPanelController(_IfcViewerPanel.IfcViewerPanel), CreateIfcPanelViewModel());
                archInitializer.InitGlobalEventsToArchAppAdapter(IfcViewerApp);
            }
        }

        public void Terminate()
        {
            if (!NeedIfcViewerPanel())
                return;
            McTabManager mcTabManager = McContext.GetTabManager();
            if (mcTabManager == null)
            {
                ErrorManager.OutputMessage("Error accessing IMcTabManager during removing IFCViewer Panel.", true);
                return;
            }
            if (_IfcViewerPanel != null)
            {
                // The panel is disposed and released only when the tab manager confirms removal;
                // otherwise it is kept and an error is reported.
                bool removeResult = mcTabManager.Remove(_IfcViewerPanel);
                if (removeResult)
                {
                    _IfcViewerPanel.Dispose();
                    _IfcViewerPanel = null;
                }
                else
                    ErrorManager.OutputMessage("Error removing IFCViewer Panel from IMcTabManager.", true);
            }
        }

        private AppPanelViewModel CreateIfcPanelViewModel()
        {
            // The same command instance serves as the main command and as the only entry in
            // Commands.
            IfcView3DCommand ifcView3DCommand  = new IfcView3DCommand(IfcViewerApp);

            AppPanelViewModel ifcPanelViewModel = new AppPanelViewModel()
            {
                MainCommand = ifcView3DCommand,
                Commands = { ifcView3DCommand },
            };

            return ifcPanelViewModel;
        }

        private bool NeedIfcViewerPanel()
        {
            // True when either the application ID or the platform ID matches; both Initialize and
            // Terminate are skipped otherwise.
            return McContext.ApplicationID == ApplicationID.PELVIRA || McContext.PlatformID == PlatformID.PELVIRA_MEP;
        }
    }
}
