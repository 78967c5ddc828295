/*
 * Defines the IfcView3D, IfcUpdate and DeleteIfcEntity host commands, and sends the first two down
 * one path that loads an IFC model into the viewer app. The view command asks for a file through a
 * dialog provider. The update command takes its file name from a static property. Both end in
 * NanoIfcView3d_Command.ExecuteCore, which hands a file-based model provider and a progress
 * listener to IfcViewerInitializer.IfcViewerApp. Command objects and the progress listener can be
 * replaced through static properties. Deletion gets its entity from a static property set before
 * the command runs, because the command method takes no arguments.
 */
using Pelvira.Runtime;
using Pelvira.Ifc.IfcViewer.Tools;
using Pelvira.Architecture;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;

namespace Pelvira.Ifc.IfcViewer
{
    internal class NanoIfcView3d_Command : IPlatformCommand
    {
        public virtual void Execute(CommandFlags flags)
        {
			// The dialog provider lives only for the ExecuteCore call; the model is loaded
			// synchronously inside that call, so the provider is used before it is disposed.
			using (var pathProvider = new IfcFileNameDialogProvider(null, IfcViewerResources.IfcViewer_SelectIfcFileToView_UserPrompt, false))
			{
				ExecuteCore(pathProvider);
			}
        }

        /// <summary>
        /// Does nothing when IfcViewerApp is null, which is the case before Initialize has run,
        /// after TerminateCore, or when the panel is not needed.
        /// </summary>
        internal static void ExecuteCore(IFilenameProvider filenameProvider)
        {
            var ifcViewerApp = IfcViewerInitializer.IfcViewerApp;
            if (ifcViewerApp == null)
                return;

            // Passing true for bDisposeOfModel tells the viewer to dispose the loaded model; the
            // listener is disposed once viewing returns.
            using (IProgressListener progressListener = IfcViewerCommands.CreateProgressListener())
            {
                ifcViewerApp.IfcView3D(new FromFileIfcModelProvider(filenameProvider), progressListener, bDisposeOfModel: true);
            }
        }
    }

    internal class NanoIfcUpdate_Command : IPlatformCommand
    {
        /// <summary>
        /// One-shot parameter that a caller sets before running IfcUpdate; Execute clears it in
        /// finally, so a later run never reuses an old name, even when loading throws.
        /// </summary>
        public static string IfcSourceFileName { get; set; }

        public virtual void Execute(CommandFlags flags)
        {
            try
            {
                IFilenameProvider filenameProvider = new SpecifiedFilenameProvider(IfcSourceFileName);
                NanoIfcView3d_Command.ExecuteCore(filenameProvider);
            }
            finally
            {
                IfcSourceFileName = null;
            }
        }
    }

    internal static class IfcViewerCommands
    {
		/// <summary>
		/// Built on first read from the kIfc data path plus a "LorreVan\\" subfolder, keeping the
		/// trailing separator, and cached from then on.
		/// </summary>
		private static string _lorreVanDataPath;

        private static IPlatformCommand _IfcView3d_PlatformCommand;

        private static IPlatformCommand _IfcUpdate_PlatformCommand;

		internal static string LorreVanDataPath
        {
            get
            {
                if (_lorreVanDataPath == null)
                {
                    _lorreVanDataPath = System.IO.Path.Combine(McContext.GetDataPath(McContext.DataPathType.kIfc), "LorreVan\\");
                }
                return _lorreVanDataPath;
            }
        }

        /// <summary>
        /// Created on first read; the setter swaps in another implementation, and setting null
        /// makes the next read create a default again.
        /// </summary>
        public static IPlatformCommand IfcView3d_PlatformCommand
        {
            get
            {
                if (_IfcView3d_PlatformCommand == null)
                {
                    _IfcView3d_PlatformCommand = new NanoIfcView3d_Command();
                }
                return _IfcView3d_PlatformCommand;
            }
            set
            {
                _IfcView3d_PlatformCommand = value;
            }
        }

        /// <summary>
        /// Same lazy default and replacement rule as IfcView3d_PlatformCommand.
        /// </summary>
        public static IPlatformCommand IfcUpdate_PlatformCommand
        {
            get
            {
                if (_IfcUpdate_PlatformCommand == null)
                {
                    _IfcUpdate_PlatformCommand = new NanoIfcUpdate_Command();
                }
                return _IfcUpdate_PlatformCommand;
            }
            set
            {
                _IfcUpdate_PlatformCommand = value;
            }
        }

        internal static IProgressListener TestProgressListener { get; set; }

        /// <summary>
        /// A listener set through TestProgressListener is returned in place of a new progress bar.
        /// </summary>
        internal static IProgressListener CreateProgressListener()
        {
            IProgressListener testProgressListener = TestProgressListener;
            if (testProgressListener != null)
                return testProgressListener;
            return new McContextProgressBar();
        }

        [CommandMethod("IfcView3D")]
        public static void IfcView3D(CommandFlags flags)
        {
            IfcView3d_PlatformCommand.Execute(flags);
        }

        [CommandMethod("IfcUpdate", CommandFlags.RedrawSuppress)]
        public static void IfcUpdate()
        {
            // The command method takes no flags parameter, so Modal is passed explicitly.
            IfcUpdate_PlatformCommand.Execute(CommandFlags.Modal);
        }

        /// <summary>
        /// This is the "command parameter" variable to transfer specific IFC entity
        /// to delete it in IfcViewerCommands.DeleteIfcEntity command executor method.
        /// </summary>
        internal static IMcIfcEntity IfcEntityToDelete { get; set; }

        [CommandMethod("DeleteIfcEntity", CommandFlags.Modal | CommandFlags.Redraw | CommandFlags.Undoable)]
        public static void DeleteIfcEntity()
        {
            var treeNodeIfc = IfcEntityToDelete;
            // No entity set means the command does nothing.
            if (treeNodeIfc != null)
            {
                var transaction = new McUndoPoint();
                try
                {
                    // All erases run in one transaction, so the removal of a whole branch is a
                    // single step; Stop always runs, even when an erase throws.
                    transaction.Start();
                    // The erase covers the entity's tree node and every node in its branch.
                    TreeNodeIfcExtensions.AsTreeNode(treeNodeIfc)
                        .ForEachNodeInBranchAndSelf(node => node.Erase());
                }
                finally
                {
                    transaction.Stop();
                }
            }
        }
    }  
}
