/*
 * Static command entry points that pass IFC export, import, 3D viewing and entity deletion to the
 * viewer application from IfcViewerInitializer.IfcViewerApp, and do nothing when that viewer is
 * null. Export and deletion read their input from static properties that a caller must set before
 * running the command. The import-style commands nest a repository transaction, a progress
 * listener and a solution provider in using blocks, so they are disposed in reverse order after
 * the viewer call returns.
 */
using SellaTor.Persistance;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Ifc.Tools;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;
using Pelvira.Runtime;
using System;
using System.IO;
using System.Windows.Forms;

namespace Pelvira.Architecture.Ifc
{
    /// <summary>
    /// IFC Model Viewer commands
    /// </summary>
    class IfcCommands
    {
        /// <summary>
        /// Lazily filled cache for LorreVanDataPath, where null means it has not been computed yet.
        /// </summary>
        private static string _lorreVanDataPath;

        /// <summary>
        /// LorreVan application data path. Used to store Xbim libs localy in roaming profile.
        /// </summary>
        internal static string LorreVanDataPath
        {
            get
            {
                if (_lorreVanDataPath == null)
                {
                    // The trailing backslash makes the combined path end with a separator.
                    _lorreVanDataPath = Path.Combine(
                        McContext.GetDataPath(McContext.DataPathType.Common),
                        "LorreVan\\");
                }
                return _lorreVanDataPath;
            }
        }

        /// <summary>
        /// Holds the project for the next IfcExport call, which reads it once and then resets it.
        /// </summary>
        public static ProjectNode ExportedProject { get; set; }
        /// <summary>
        /// Ifc model export
        /// </summary>
        public static void IfcExport()
        {
            // Reading and clearing in one step means each assigned project is used by only one
            // export call.
            var project = ExportedProject; ExportedProject = null;
            var viewer = IfcViewerInitializer.IfcViewerApp;
            if (viewer != null)
            {
                // Opens a read transaction on the project, and skips the export when BeginWith
                // returns null.
                using (var transaction = RepositoryTransaction.BeginWith(project, TransactionTypes.Read))
                {
                    if (transaction != null)
                    {
                        viewer.IfcExport(project);
                    }
                }
            }
        }


        /// <summary>
        /// When set, this listener replaces the progress bar in every command that calls
        /// CreateProgressListener.
        /// </summary>
        internal static IProgressListener TestProgressListener { get; set; }

        private static IProgressListener CreateProgressListener()
        {
            return TestProgressListener ?? new McContextProgressBar();
        }

        /// <summary>
        /// Ifc model import
        /// </summary>
        public static void IfcImport()
        {
            var viewer = IfcViewerInitializer.IfcViewerApp;
            if (viewer != null)
            {
                using (var transaction = RepositoryTransaction.Begin())
                {
                    if (transaction != null)
                    {
                        using (var listener = CreateProgressListener())
                        {
                            // The provider works against the current transaction and is disposed
                            // before the listener and the transaction.
                            using (var solutionProvider = new CurrentArchSolutionProvider(viewer, transaction, true))
                            {
                                // Passes import3D as true, whereas IfcImportPlans passes false.
                                viewer.IfcImport(solutionProvider, listener, import3D: true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ifc model import of plans
        /// </summary>
        public static void IfcImportPlans()
        {
            var viewer = IfcViewerInitializer.IfcViewerApp;
            if (viewer != null)
            {
                // Plans are imported into a new solution over an in-memory repository, not into
                // the current architecture solution.
                var repo = new MemoryHierarchycalRepository();
                var solution = new SolutionNode(repo);
                using (var transaction = RepositoryTransaction.BeginWith(solution))
                {
                    if (transaction != null)
                    {
                        using (var listener = CreateProgressListener())
                        {
                            // This provider is not wrapped in a using block, unlike
                            // CurrentArchSolutionProvider.
                            var solutionProvider = new SpecifiedSolutionProvider(solution);
                            viewer.IfcImport(solutionProvider, listener, import3D: false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ifc model browse
        /// </summary>
        [CommandMethod("IfcView3D")]
        public static void IfcView3D()
        {
            var viewer = IfcViewerInitializer.IfcViewerApp;
            if (viewer != null)
            {
                // There is an internal document only when the application is Mc3D and the embedded
                // configuration flag is not set. For example, Mc3D with MC3D_EMBEDDEDIN set falls
                // through to the file dialog.
                bool hasInternalDocument = McContext.ApplicationID == ApplicationID.Mc3D && !McContext.ConfigurationID.HasEnumFlags(ConfigurationID.MC3D_EMBEDDEDIN);
                if (hasInternalDocument)
                {
                    using (var transaction = RepositoryTransaction.Begin())
                    {
                        if (transaction != null)
                        {
                            using (var listener = CreateProgressListener())
                            {
                                using (var solutionProvider = new CurrentArchSolutionProvider(viewer, transaction, true))
                                {
                                    // This call names import2D as false, while the import commands
                                    // name import3D.
                                    viewer.IfcImport(solutionProvider, listener, import2D: false);
                                }
                            }
                        }
                    }
                }
                else
                {
                    using (var listener = CreateProgressListener())
                    {
                        // Without an internal document, the model comes from a file the user picks
                        // in this dialog, which stays alive until IfcView3D returns.
                        using (var dialog = new OpenFileDialog())
                        {
                            var modelProvider = new IfcModelDialogRequester(dialog, Resources.IfcViewer_SelectIfcFileToView_UserPrompt);
                            viewer.IfcView3D(modelProvider, listener);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ifc entity to delete
        /// </summary>
        public static IMcIfcEntity IfcEntityToDelete { get; set; }

        /// <summary>
        /// Delete selected entities
        /// </summary>
        [CommandMethod("DeleteIfcEntity", CommandFlags.NOHISTORY | CommandFlags.SESSION)]
        public static void DeleteIfcEntity()
        {
            // IfcEntityToDelete must be assigned before the command runs; if it is null, nothing
            // is erased.
            var entity = IfcEntityToDelete;
            var eraseNode = new Action<IMcIfcEntity>(node =>
            {
                node.Erase();
            });
            // Erases the entity's tree node and every node in its branch.
            entity?.AsTreeNode().ForEachNodeInBranchAndSelf(eraseNode);
        }
    }
}
