/*
 * Supplies the solution held by an ArchApp and activates it in a repository transaction before
 * handing it out. When the app has no solution and creation is allowed, a new one is built, either
 * by the static ProvideNewSolution hook or from a "solution" node under the architecture root of a
 * project. That new solution is attached to the app and emptied unless default content was asked
 * for. Dispose drops the transaction, after which Provide returns null.
 */
using System;
using Pelvira.Architecture.Persistance;
using Pelvira.DatabaseServices;
using Pelvira.Projects;
using Pelvira.Architecture.Ifc;

namespace Pelvira.Architecture.Tools
{
	internal class CurrentArchSolutionProvider
		: ISolutionProvider, IDisposable
	{
		private bool _createWithDefaultContent;
		private ArchApp _app;
        private RepositoryTransaction _tr;
        private bool _createIfNoProject;

		/// <summary>
		/// Функция возвращающая новое решение, если оно не было найдено в файле.
		/// Вместо создания используется данная функция.
		/// </summary>
		internal static Func<SolutionNode> ProvideNewSolution { get; set; }

		/// <summary>
		/// Shortcut that creates a solution when none exists and clears its default content.
		/// </summary>
		public CurrentArchSolutionProvider(
			ArchApp ifcApp,
			RepositoryTransaction tr)
			: this(ifcApp, tr, true, false)
		{

		}

		public CurrentArchSolutionProvider(
			ArchApp ifcApp,
			RepositoryTransaction tr,
			bool createIfNoProject,
			bool createWithDefaultContent)
		{
			_app = ifcApp;
			_createWithDefaultContent = createWithDefaultContent;
			_createIfNoProject = createIfNoProject;
			_tr = tr;
		}

 		public SolutionNode Provide()
		{
			// Without both the app and the transaction nothing can be activated, so null is
			// returned; this is also the state after Dispose.
			if (_tr == null || _app == null) return null;

            SolutionNode node = _app.Solution;

			if (node == null && _createIfNoProject)
			{
				node = CreateNewSolution();
				if (node != null)
				{
					// The new solution is attached to the app before activation, so later calls
					// find it through _app.Solution instead of building it again.
					_app.SetSolution(node);
				}

				if (!_tr.ActivateNode(node))
					return null;

				if (!_createWithDefaultContent)
					node.ClearContent();
			}
			else
			{
				if (!_tr.ActivateNode(node))
					return null;
			}

			return node;
		}

		private SolutionNode CreateNewSolution()
		{
			// The hook is read once into a local, so it cannot change between the null check and
			// the call.
			var provideNewSolution = ProvideNewSolution;
			if (provideNewSolution != null) return provideNewSolution();

			var doc = McDocument.ActiveDocument;
			if (doc == null) return null;

			var project = McProjectManager.GetProject(
				McProjectManager.GetPrjType.PRJ_UNDEF,
				McProjectManager.Root_ARCH);

			if (project != null)
				return null;

			bool isCurrentDocument = false;
			var currentDoc = McDocument.ActiveDocument;
			if (currentDoc != null)
				isCurrentDocument = currentDoc.ID == doc.ID;
			
			project = McProjectManager.GetProject(
				isCurrentDocument
					? McProjectManager.GetPrjType.PRJ_ACTIVE | McProjectManager.GetPrjType.PRJ_ACTIVITY
					: McProjectManager.GetPrjType.PRJ_DREAD,
				McProjectManager.Root_ARCH);

			if (project == null)
				return null;

			var root = project.GetRootNode(McProjectManager.Root_ARCH, true);

			if (root == null)
				return null;

			const string solutionSubnodeName = @"solution";

			// Reuses an existing "solution" child, so repeated creation does not add a second
			// node.
			var node = root.GetChildNode(solutionSubnodeName) ?? root.Create(solutionSubnodeName);
			var solutionRepository = new McPrjNodeRepository(node);

			var solution = new SolutionNode(solutionRepository);

			return solution;
		}

		public void Dispose()
		{
			_tr = null;
		}

	}
}
