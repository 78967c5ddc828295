/*
 * Supplies the architecture solution for an ArchApp. The app's existing Solution is returned as
 * is, and only when it has none is a new one built and flagged as new. Building first defers to
 * the static ProvideNewSolution delegate when one is set. Otherwise it works from the active
 * document: it gets or creates the architecture project, tags the project's root node with the
 * architecture adapter's type id, and wraps a child node named "solution" in node storage.
 */
using System;
using System.Windows.Forms;
using Pelvira.Architecture.Persistance;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Projects;

namespace Pelvira.Architecture.Tools
{
    class CurrentArchSolutionProvider : ISolutionProvider
    {
        #region Конструкторы

        public CurrentArchSolutionProvider( ArchApp ifcApp )
        {
            _app = ifcApp;
        }
        #endregion

        #region Свойства

        /// <summary>
        /// A static hook shared by every instance; when it is set, CreateNewSolution returns its
        /// result directly and skips all document and project lookups.
        /// </summary>
        internal static Func<SolutionNode> ProvideNewSolution
        {
            get; set;
        }
        #endregion

        #region Методы

        /// <summary>
        /// With no app, this returns null and isNew stays false. isNew is set to true whenever the
        /// app had no solution and a build was attempted, even if that build returned null.
        /// </summary>
        public SolutionNode Provide(out bool isNew)
        {
            isNew = false;
            if( _app == null)
                return null;
            
            var result = _app.Solution;
            if (result == null)
            {
                result = CreateNewSolution();
                isNew = true;
            }

            return result;
        }

        private SolutionNode CreateNewSolution()
        {
            var provideNewSolutionMethod = ProvideNewSolution;
            if (provideNewSolutionMethod != null)
            {
                return provideNewSolutionMethod();
            }

            var doc = McDocument.ActiveDocument;

            if (doc == null)
                return null;

            // When a current project for Root_ARCH already exists, no new solution is made and
            // null is returned.
            if( McProjectManager.GetProject(McProjectManager.GetPrjType.GetCurrent, McProjectManager.Root_ARCH) != null )
                return null;

            // ActiveDocument is read again and its ID compared with doc's; a match selects
            // GetPrjType.Auto, and anything else selects GetPrjType.CreateNew.
            var isDocumentActive = false;
            {
                var activeDoc = McDocument.ActiveDocument;

                if (activeDoc != null)
                    isDocumentActive = activeDoc.ID == doc.ID;
            }

            var project = McProjectManager.GetProject(isDocumentActive ? 
                                                                McProjectManager.GetPrjType.Auto : 
                                                                McProjectManager.GetPrjType.CreateNew, McProjectManager.Root_ARCH);
            if (project == null)
                return null;

            var root = project.GetRootNode(McProjectManager.Root_ARCH, true);

            if( root == null )
                return null;

            // The objects of the project are synchronized with their nodes by the architecture's adapter.
            root.SetAdapterCLSID(McCustomBase.GetTypeID(typeof(ArchitectureProjectAdapter)));

            // An existing "solution" child is reused, so repeated builds on the same root do not
            // add a second one.
            var solutionPrjNode = root.GetChildNode("solution") ?? root.Create("solution");

            var storage = new McPrjNodeStorage(solutionPrjNode);

            return new SolutionNode(storage);
        }
        #endregion

        #region Нереализованные или поля компилятора

        private readonly ArchApp _app;
        #endregion
    }
}
