/*
 * Contract for the application object: it tracks the current document, reports document activation
 * and closing through events, and takes notifications when objects are created, deleted or changed
 * in a document and when a command starts or ends.
 */
using System;
using System.Collections.Generic;


namespace Pelvira.Architecture
{
	internal interface IAppBase
	{
		event EventHandler<ContainerEventArgs> DocumentActivated;
		event EventHandler<ContainerEventArgs> DocumentClosed;
	    event EventHandler<ContainerEventArgs> CurrentDocumentClosed;

	    IContainer CurrentDocument { get; set; }

	    void OnObjectsDeleted(IContainer document, IEnumerable<Guid> ids);

		void OnObjectsCreated(IContainer document, IEnumerable<Guid> ids);

        void OnChangesCompleted(IContainer document, McObjectId[] changedObjects);

		void OnCommandEnded();

		void OnCommandStarted();

		void CloseDocument(IContainer document);
	}
}
