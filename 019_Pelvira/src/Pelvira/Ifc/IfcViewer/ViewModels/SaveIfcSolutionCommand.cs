/*
 * Exports the IFC project nodes of the app's current solution into a single IFC file chosen by the
 * user. It stops early when there is no app, no current solution or no file name from the dialog.
 * Otherwise it runs the hierarchy exporter with a progress bar as its listener and saves the
 * resulting model, disposing the model and progress bar afterwards.
 */
using System.Linq;
using Pelvira.Architecture;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.Ifc.IfcViewer.Tools;

namespace Pelvira.Ifc.IfcViewer.ViewModels
{
	internal class SaveIfcSolutionCommand : ImageCachingCommandBase
	{
		private readonly IfcViewerApp _app; 

		public SaveIfcSolutionCommand(IfcViewerApp app)
            : base (IfcViewerResources.SaveIfcSolution_CommandCaption, AplicationServices.McContext.Images.CommandIcon)
		{
            _app = app;
        }
        
		public override void Execute(object parameter)
		{
            if (_app == null) return;

            IObservableSolutionNode solution = _app.CurrentIfcSolution;
            if (solution == null) return;

            string fileName;
            using (var fileNameDialogProvider = new IfcFileNameDialogProvider(null, IfcViewerResources.SaveIfcSolution_CommandCaption, true))
            {
                fileName = fileNameDialogProvider.Provide();
                // A null file name ends the command before any export work starts.
                if (fileName == null) return;
            }

            // OfType skips project nodes that are not IfcProjectNode.
            IfcProjectNode[] ifcProjectNodes = solution.Projects.OfType<IfcProjectNode>().ToArray();

            using (var mcContextProgressBar = new McContextProgressBar())
            {
                var modelExporter = new McIfcEntityHierarchyToIfcFileExporter();
                modelExporter.ProgressListener = mcContextProgressBar;
				using (LorreVan.Model exportModel = modelExporter.Export(ifcProjectNodes))
                {
					// Export may yield null, in which case nothing is saved; the using block
					// accepts a null model.
					exportModel?.Save(fileName);
                }
            }
		}
	}
}
