/*
 * Holds the host application's current document and a lazily created parameter manager, and raises
 * events as documents are activated and closed. Setting CurrentDocument to a non-null container
 * raises DocumentActivated. CloseDocument clears the current document and raises
 * CurrentDocumentClosed only when the closed container's Id matches the current one, and then
 * raises DocumentClosed in every case. The object-change and command hooks are empty virtuals that
 * subclasses may override. InitializeUiCore hands a panel view model to a controller when one is
 * given.
 */
using System;
using System.Collections.Generic;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.ViewModels;

namespace Pelvira.Architecture
{
    internal abstract class ArchAppBase : IArchAppBase
    {
        private IContainer _currentDocument;
        private IParamManager _paramManager;


        public IParamManager ParamManager
        {
            // The adapter is built on the first read when no value has been set. Assigning null
            // makes the next read build a fresh one.
            get { return _paramManager ?? (_paramManager = new McParamManagerAdapeter()); }
            set { _paramManager = value; }
        }

        public IContainer CurrentDocument
        {
            get { return _currentDocument; }
            set
            {
                // Assigning null raises no event. Assigning a non-null container, even the same
                // one again, raises DocumentActivated each time.
                _currentDocument = value;

                if (_currentDocument != null)
                {
                    OnDocumentActivated(new ArchDocumentEventArgs(_currentDocument));
                }
            }
        }

        public Guid CurrentDocumentId
        {
            get
            {
                if (_currentDocument == null)
                {
                    // Guid.Empty is what callers get when no document is current.
                    return Guid.Empty;
                }

                return _currentDocument.Id; 
            }
        }

        public virtual void OnObjectsDeleted(IContainer document, IEnumerable<Guid> ids)
        {

        }

        public virtual void OnObjectsCreated(IContainer document, IEnumerable<Guid> ids)
        {

        }

        public virtual void OnChangesCompleted()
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
            var args = new ArchDocumentEventArgs(document);

            // Documents are matched by Id, not by reference. When there is no current document,
            // document.Id is never read.
            if (CurrentDocument != null && CurrentDocument.Id == document.Id)
            {
                // The current document is cleared before CurrentDocumentClosed is raised, so its
                // handlers already see no current document. The setter raises nothing for null.
                CurrentDocument = null;
                OnCurrentDocumentClosed(args); 
            }

            // Raised for every closed document, and after CurrentDocumentClosed when both fire.
            OnDocumentClosed(args); 
        }

        protected void InitializeUiCore(IAppPanelController panelController, AppPanelViewModel panelViewModel)
        {
            // Открытие панели при загрузке
            if (panelController != null)
            {
                panelController.RefreshWith(panelViewModel);
            }
        }

        public event EventHandler<ArchDocumentEventArgs> DocumentActivated; 

        protected virtual void OnDocumentActivated(ArchDocumentEventArgs e)
        {
            // The delegate is copied to a local so that a handler removed between the null check
            // and the call cannot leave a null to invoke. The same pattern is used in the other
            // raisers.
            var handler = DocumentActivated; 
            if (handler != null)
            {
                handler(this, e); 
            }
        }

        public event EventHandler<ArchDocumentEventArgs> DocumentClosed; 

        protected virtual void OnDocumentClosed(ArchDocumentEventArgs e)
        {
            var handler = DocumentClosed; 
            if (handler != null)
            {
                handler(this, e); 
            }
        }

        public event EventHandler<ArchDocumentEventArgs> CurrentDocumentClosed; 

        protected virtual void OnCurrentDocumentClosed(ArchDocumentEventArgs e)
        {
            var handler = CurrentDocumentClosed; 
            if (handler != null)
            {
                handler(this, e); 
            }
        }
    }

    /// <summary>
    /// Класс для передачи информации по событиям с документом
    /// </summary>
    internal class ArchDocumentEventArgs : EventArgs
    {
        public ArchDocumentEventArgs(IContainer document)
        {
            Document = document;
        }

        public IContainer Document
        {
            get; private set; 
        }
    }
}
