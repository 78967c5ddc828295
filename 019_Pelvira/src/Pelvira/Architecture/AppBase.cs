/*
 * Holds the application's current document and raises events when a document becomes current or is
 * closed. Setting CurrentDocument to a non-null container raises DocumentActivated. CloseDocument
 * first clears the current document if the closed one has the same Id and raises
 * CurrentDocumentClosed, then raises DocumentClosed in every case. The object-change and command
 * hooks are empty virtuals for subclasses to override. The parameter manager is created on first
 * read unless one was assigned.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Architecture.ViewModels;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
    internal abstract class AppBase : IAppBase
    {
        private IContainer _currentDocument;
        private IParamManager _paramManager;

        public IParamManager ParamManager
        {
            // Creates an McParamManagerAdapeter on first read only if none was assigned; assigning
            // null makes the next read create a fresh one.
            get => _paramManager ?? (_paramManager = new McParamManagerAdapeter());
            set => _paramManager = value;
        }

        public IContainer CurrentDocument
        {
            get => _currentDocument;
            set
            {
                _currentDocument = value;
                // Setting null raises no activation event, so CloseDocument can reset the document
                // without signalling an activation.
                if (_currentDocument != null)
                    OnDocumentActivated(new ContainerEventArgs(_currentDocument));
            }
        }

        public Guid CurrentDocumentId
        {
            get
            {
                if (_currentDocument == null)
                    return Guid.Empty;
                return _currentDocument.Id;
            }
        }

        public event EventHandler<ContainerEventArgs> DocumentActivated;

        protected virtual void OnDocumentActivated(ContainerEventArgs e)
        {
            DocumentActivated?.Invoke(this, e);
        }

        public virtual void OnObjectsDeleted(IContainer document, IEnumerable<Guid> ids)
        {
        }

        public virtual void OnObjectsCreated(IContainer document, IEnumerable<Guid> ids)
        {
        }

        public virtual void OnChangesCompleted(IContainer document, McObjectId[] ids)
        {
        }

        public virtual void OnCommandEnded()
        {
        }

        public virtual void OnCommandStarted()
        {
        }

        public void CloseDocument(IContainer document)
        {
            var e = new ContainerEventArgs(document);
            // The match is by Id, not by reference, and the document argument must not be null
            // because its Id is read. The reset comes before CurrentDocumentClosed, so handlers
            // already see CurrentDocument as null.
            if (CurrentDocument != null && CurrentDocument.Id == document.Id)
            {
                CurrentDocument = null;
                OnCurrentDocumentClosed(e);
            }

            OnDocumentClosed(e);
        }

        public event EventHandler<ContainerEventArgs> DocumentClosed;

        protected virtual void OnDocumentClosed(ContainerEventArgs e)
        {
            DocumentClosed?.Invoke(this, e);
        }

        public event EventHandler<ContainerEventArgs> CurrentDocumentClosed;

        protected virtual void OnCurrentDocumentClosed(ContainerEventArgs e)
        {
            CurrentDocumentClosed?.Invoke(this, e);
        }

        protected void InitializeUiCore(IAppPanelController panelController,
            AppPanelViewModel panelViewModel)
        {
            panelController?.RefreshWith(panelViewModel);
        }
    }

    internal class ContainerEventArgs : EventArgs
    {
        public IContainer Document { get; private set; }

        public ContainerEventArgs(IContainer document)
        {
            Document = document;
        }
    }
}
