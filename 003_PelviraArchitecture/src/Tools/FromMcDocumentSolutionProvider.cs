/*
 * Builds an architecture solution for a container by finding the platform document with the
 * container's id, taking its architecture-root project of any type and passing that project to
 * ArchApp; a null container or an unknown document gives null.
 */
using Pelvira.Architecture.Persistance;
using Pelvira.DatabaseServices;
using Pelvira.Projects;
using Pelvira.Geometry;

namespace Pelvira.Architecture.Tools
{
	internal class FromMcDocumentSolutionProvider
		: IFromDocumentSolutionProvider
	{
        #region IFromDocumentSolutionProvider Members

        public SolutionNode Provide(IContainer document)
		{
			if (document == null) return null;
			McDocument doc = McDocument.GetDocument(new McObjectId(document.Id));
			if (doc == null) return null;
			var prj = McProjectManager.GetProject(doc, McProjectManager.GetPrjType.PRJ_UNDEF, McProjectManager.Root_ARCH, null);
			return ArchApp.CreateArchSolutionFromMcProject(prj);
		}

		#endregion
	}

}
