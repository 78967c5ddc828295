/*
 * Offers a static entry point for opening an IFC file in the 3D view, plus static events that
 * other code can subscribe to. IfcView3d wraps the file name in a provider and runs the command's
 * core logic. The internal raise methods let code in this assembly notify subscribers when a view
 * has run or when the IFC panel is gathering its commands.
 */
using System;
using System.Collections.Generic;
using Pelvira.Ifc.IfcViewer.Tools;

namespace Pelvira.Ifc.IfcViewer
{
    public class Viewer
    {
        public static void IfcView3d(string ifcFileName)
        {
            var ifcFilenameProvider = new SpecifiedFilenameProvider(ifcFileName);
            NanoIfcView3d_Command.ExecuteCore(ifcFilenameProvider);
        }
        
        public static event EventHandler<IfcView3dExecutedEventArgs> IfcView3dExecuted;

        internal static void OnExecuted(object sender, IfcView3dExecutedEventArgs e)
        {
            // While IsDisabledOnExecuted is set, IfcView3dExecuted subscribers are not called; the
            // panel event has no such switch.
            if(IsDisabledOnExecuted)
                return;
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave it null.
            EventHandler<IfcView3dExecutedEventArgs> handler = IfcView3dExecuted;
            if (handler != null) handler(sender, e);
        }

        internal static bool IsDisabledOnExecuted { get; set; }

        public static event EventHandler<IfcPanelCommandsPopulatingEventArgs> IfcPanelCommandsPopulating;
        internal static void OnIfcPanelCommandsPopulating(object sender, IfcPanelCommandsPopulatingEventArgs e)
        {
            EventHandler<IfcPanelCommandsPopulatingEventArgs> handler = IfcPanelCommandsPopulating;
            if (handler != null) handler(sender, e);
        }
    }

    public class IfcView3dExecutedEventArgs : EventArgs
    {
        public IfcView3dExecutedEventArgs(string viewedFilename, McIfcEntity ifcProject)
        {
            ViewedFilename = viewedFilename;
            IfcProject = ifcProject;
        }

        public string ViewedFilename { get; private set; }
        public McIfcEntity IfcProject { get; private set; }
    }
    public class IfcPanelCommandsPopulatingEventArgs : EventArgs
    {
        /// <summary>
        /// The list is kept as passed, so commands a handler adds to Commands land in the raiser's
        /// own list.
        /// </summary>
        public IfcPanelCommandsPopulatingEventArgs(McIfcEntity mcIfcEntity, List<Wpf.ViewModels.Commands.ICommandItem> commands)
        {
            IfcEntity = mcIfcEntity;
            Commands = commands;
        }

        public McIfcEntity IfcEntity { get; private set; }
        public List<Wpf.ViewModels.Commands.ICommandItem> Commands { get; private set; }
    }
}
