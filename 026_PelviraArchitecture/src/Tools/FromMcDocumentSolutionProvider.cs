/*
 * Resolves a container to its document by Id, takes that document's current architecture project
 * and turns it into a solution through ArchApp.CreateArchSolutionFromMcProject; a null container
 * or an unresolved document gives null.
 */
using Pelvira.DatabaseServices;
using Pelvira.Projects;

namespace Pelvira.Architecture.Tools
{
    class FromMcDocumentSolutionProvider : IFromDocumentSolutionProvider
    {
        public SolutionNode Provide(IContainer document)
        {
            if( document == null )
                return null;

            var mcDocument = McDocument.GetDocument( new McObjectId( document.Id ) );

            if( mcDocument == null)
                return null;

            var project  = McProjectManager.GetProject(mcDocument, McProjectManager.GetPrjType.GetCurrent, McProjectManager.Root_ARCH, null);

            var solution = ArchApp.CreateArchSolutionFromMcProject( project );

            return solution;
        }
    }
}
