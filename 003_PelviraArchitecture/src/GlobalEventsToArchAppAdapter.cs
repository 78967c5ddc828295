/*
 * Routes host application events about documents, objects and commands to an ArchApp instance and
 * to a tree-item state manager. Either target may be null and is then skipped. Activating a
 * document makes it current, clears the solution, opens a global transaction and records its id as
 * the working document. Closing a document releases it in both targets. Command start closes the
 * global transaction and command end opens a new one, so a transaction stays open between
 * commands.
 */
namespace Pelvira.Architecture
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Ifc;
    using ViewModels;

    internal class GlobalEventsToArchAppAdapter
    {
        private readonly ArchApp _app;
        private readonly ITreeItemViewModelNodeStateManager _treeItemViewModelStateManager;

        public GlobalEventsToArchAppAdapter(ArchApp app, ITreeItemViewModelNodeStateManager treeItemViewModelStateManager)
        {
            _app = app;
            _treeItemViewModelStateManager = treeItemViewModelStateManager;
        }

        /// <summary>
        /// A null document is still made current, and the state manager then gets Guid.Empty as the
        /// working id.
        /// </summary>
        public void OnDocumentActivated(IContainer document)
        {
            if (_app != null)
            {
                _app.CurrentDocument = document;

                // The solution is cleared before the transaction starts, so each activation begins
                // with no solution.
                _app.SetSolution(null);
                _app.StartGlobalTransaction();
            }

            if (_treeItemViewModelStateManager != null)
            {
                _treeItemViewModelStateManager.WorkingDocumentId = document != null ? document.Id : Guid.Empty;
            }
        }

        public void OnDocumentClosed(IContainer document)
        {
            if (document != null)
            {
                if (_app != null)
                {
                    _app.CloseDocument(document);

                    // The solution is cleared only when closing has left ArchApp with no current
                    // document.
                    if (_app.CurrentDocument == null)
                    {
                        _app.SetSolution(null);
                    }
                }

                if (_treeItemViewModelStateManager != null)
                {
                    // Cached node state for the closed document is dropped. The working id is
                    // reset only if it pointed at that document, so closing another document keeps
                    // the working one.
                    _treeItemViewModelStateManager.ClearForDocument(document.Id);
                    if (document.Id == _treeItemViewModelStateManager.WorkingDocumentId)
                    {
                        _treeItemViewModelStateManager.WorkingDocumentId = Guid.Empty;
                    }
                }
            }
        }

        public void ObjectsDeleted(IContainer document, IEnumerable<Guid> ids)
        {
            if (_app != null)
            {
                _app.OnObjectsDeleted(document, ids);
            }
        }

        public void ObjectsCreated(IContainer document, IEnumerable<Guid> ids)
        {
            if (_app != null)
            {
                _app.OnObjectsCreated(document, ids);
            }
        }

        internal void OnCommandEnded()
        {
            if (_app != null)
            {
                _app.StartGlobalTransaction();
            }
        }

        /// <summary>
        /// Paired with OnCommandEnded: the global transaction is closed while a command runs and
        /// reopened when it ends.
        /// </summary>
        internal void OnCommandStart()
        {
            if (_app != null)
            {
                _app.CloseGlobalTransaction();
            }
        }
    }
}
