/*
 * Routes IFC viewing, updating, exporting and importing through the current architecture
 * application whenever one exists. The two command subclasses take over base viewer commands.
 * Viewing imports into the current solution, and updating re-imports the projects whose IFC file
 * name matches the source; each falls back to its base command in some cases. IfcCommands holds
 * static entry points: export takes the project left in ExportedProject, and imports choose a
 * progress listener, preferring one set for tests. Project data is changed only inside read-write
 * transactions opened on the solution or project.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Xbim.Common.Geometry;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.ProductExtension;
using Xbim.IO.Memory;
using Pelvira.Ifc.IfcViewer;

namespace Pelvira.Architecture.Ifc
{
    class SpdsIfcView3d_Command : NanoIfcView3d_Command
    {
        override public void Execute(Runtime.CommandFlags flags)
        {
            // With the no-undo-marker flag the base viewer handles the command and no import into
            // the solution runs.
            if (flags.HasFlag(Runtime.CommandFlags.NoUndoMarker))
            {
                base.Execute(flags);
                return;
            }

            ArchApp arch = ARRoot.App;
            if(arch != null)
                using (IProgressListener progress = IfcViewerCommands.CreateProgressListener())
                {
                    Architecture.Tools.CurrentArchSolutionProvider solutionProvider = new Architecture.Tools.CurrentArchSolutionProvider(arch);
                    // Same call as IfcCommands.IfcImport except that the third argument is false
                    // here.
                    arch.IfcImport(solutionProvider, progress, false, true);
                }
        }
    }

    class SpdsIfcUpdate_Command : NanoIfcUpdate_Command
    {
        override public void Execute(Runtime.CommandFlags flags)
        {
            try
            {
                ArchApp arch = ARRoot.App;
                if (arch != null)
                {
                    string sourceFileName = IfcSourceFileName;
                    // Stays false when no project matches or the transaction could not be opened,
                    // so the base update command runs instead.
                    bool scenarioFound = false;
                    SolutionNode solution = arch.Solution;
                    using (var tr = Persistance.NodeStorageTransaction.BeginWith(solution, Persistance.TransactionTypes.ReadWrite))
                        if (tr != null)
                        {
                            // Every project whose IFC file name equals the source is updated, not
                            // just the first match.
                            foreach (ProjectNode project in solution.Projects)
                            {
                                if (project.IfcFileName == sourceFileName)
                                {
                                    arch.IfcUpdate(project);
                                    scenarioFound = true;
                                }
                            }
                        }

                    if (!scenarioFound)
                        base.Execute(flags);
                }
            }
            finally
            {
                // Runs whether the update matched, fell back or threw, so the source name set for
                // this run is not carried into the next command.
                IfcSourceFileName = null;
            }
        }
    }

    class IfcCommands
    {
        static public ProjectNode ExportedProject
        {
            get;set;
        }

        public static void IfcExport()
        {
            // The project is read and the property cleared before any work, so each assignment
            // serves one export; if there is no application the project is simply dropped.
            ProjectNode project = ExportedProject;
            ExportedProject = null;
            var app = ARRoot.App;
            if (app != null)
            {
                using (var tr = Persistance.NodeStorageTransaction.BeginWith(project, Persistance.TransactionTypes.ReadWrite))
                    if (tr != null)
                        app.IfcExport(project);
            }
        }

        internal static IProgressListener TestProgressListener//Used for tests
        {
            get;set;
        }

        static IProgressListener CreateProgressListener()
        {
            // A listener set in TestProgressListener takes precedence over the context progress
            // bar; callers wrap the result in using, so whichever listener is returned is disposed
            // after each import.
            IProgressListener progress = TestProgressListener;
            if(progress != null)
                return progress;

            return new McContextProgressBar();
        }

        public static void IfcImport()
        {
            ArchApp arch = ARRoot.App;
            if (arch != null)
                using (IProgressListener progress = CreateProgressListener())
                {
                    Architecture.Tools.CurrentArchSolutionProvider solutionProvider = new Architecture.Tools.CurrentArchSolutionProvider(arch);
                    arch.IfcImport(solutionProvider, progress, true, true);
                }
        }

        public static void IfcImportPlans()
        {
            ArchApp arch = ARRoot.App;
            if (arch != null)
            {
                // Imports into a new in-memory solution rather than the current one, handing it
                // over through a SpecifiedSolutionProvider and passing false as the fourth
                // argument where the other imports pass true.
                Persistance.MemoryNodeStorage solutionFile = new Persistance.MemoryNodeStorage();
                SolutionNode solution = new SolutionNode(solutionFile);
                using (var tr = Persistance.NodeStorageTransaction.BeginWith(solution, Persistance.TransactionTypes.ReadWrite))
                    if (tr != null)
                        using (IProgressListener progress = CreateProgressListener())
                        {
                            Architecture.Tools.SpecifiedSolutionProvider solutionProvider = new Architecture.Tools.SpecifiedSolutionProvider(solution);
                            arch.IfcImport(solutionProvider, progress, true, false);
                        }
            }
        }
    }
}
