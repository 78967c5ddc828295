/*
 * Tracks which document is current, raises activation and close events around it, and lazily
 * supplies default entity-type-name and level-formatting services. Closing goes through
 * CloseDocument: when the closing document is the current one, it clears the current document and
 * raises CurrentDocumentClosed, then raises DocumentClosed for every closed document. ArchApp
 * hooks that last step through the virtual OnDocumentClosed.
 */
using System;
using System.ComponentModel;
using Pelvira.Architecture.IO;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.ViewModels;
using Pelvira.Architecture.ViewModels.Commands;


using Pelvira.DatabaseServices;

namespace Pelvira.Architecture
{
	internal class ArchAppBase : IArchAppBase
	{
		#region IArchApp Members

		public INotifier CadConsoleNotifier { get; set; }

        public IContainer CurrentDocument
        {
            get { return _currentDocument; }
            // Assigning a document raises DocumentActivated even when it is already current;
            // assigning null raises nothing.
            set 
            { 
                _currentDocument = value;
                if (_currentDocument != null)
                {
                    this.OnDocumentActivated(new ArchDocumentEventArgs(_currentDocument));
                }
            }
        }

        public Guid CurrentDocumentId
        {
            get
            {
                // Guid.Empty stands for no current document, and the transaction methods in
                // ArchApp test for it.
                return (_currentDocument == null) ? Guid.Empty : _currentDocument.Id;
            }
        }
        
        public IEntityTypeNameProvider EntityTypeNameProvider
		{
			// Created on first read unless the setter supplied one; assigning null makes the next
			// read create a fresh default.
			get { return _entityTypeNameProvider ?? (_entityTypeNameProvider = new McEntityTypeNameProvider()); }
			set { _entityTypeNameProvider = value; }
		}

		public LevelFormatter LevelFormatter
		{
			get { return _levelFormatter ?? (_levelFormatter = new LevelFormatter(new McParamManagerAdapeter())); }
			set { _levelFormatter = value; }
		}

		#endregion

        public event EventHandler<ArchDocumentEventArgs> DocumentActivated;
        public event EventHandler<ArchDocumentEventArgs> DocumentClosed;
        public event EventHandler<ArchDocumentEventArgs> CurrentDocumentClosed;

        private IContainer _currentDocument;

        private IEntityTypeNameProvider _entityTypeNameProvider;
		private LevelFormatter _levelFormatter;

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null test and the
        /// call cannot leave a null delegate to invoke.
        /// </summary>
        protected virtual void OnDocumentActivated(ArchDocumentEventArgs e)
        {
            var eh = DocumentActivated;
            if (eh != null)
                eh(this, e);
        }

        protected virtual void OnDocumentClosed(ArchDocumentEventArgs e)
        {
            var eh = DocumentClosed;
            if (eh != null)
                eh(this, e);
        }

        protected virtual void OnCurrentDocumentClosed(ArchDocumentEventArgs e)
        {
            var eh = CurrentDocumentClosed;
            if (eh != null)
                eh(this, e);
        }

        public void CloseDocument(IContainer document)
        {
            var arg = new ArchDocumentEventArgs(document);

            // Documents are matched by Id, not by reference; clearing through the property raises
            // no activation event because the value is null.
            if ((this.CurrentDocument != null) &&
                (this.CurrentDocument.Id == document.Id))
            {
                this.CurrentDocument = null;
                OnCurrentDocumentClosed(arg);
            }

            OnDocumentClosed(arg);
        }

        protected void InitializeUiCore(IAppPanelController panelController, AppPanelViewModel panelViewModel)
        {
            // A null controller skips the refresh.
            if (panelController != null)
                panelController.RefreshWith(panelViewModel);
        }
    }

    internal class ArchDocumentEventArgs : EventArgs
    {
        public IContainer Document { get; private set; }
        public ArchDocumentEventArgs(IContainer document)
        {
            this.Document = document;
        }
    }
    
}
