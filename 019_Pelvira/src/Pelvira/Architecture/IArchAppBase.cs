using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Application-level hooks for document lifetime and database change notifications.
    /// </summary>
    internal interface IArchAppBase
    {
        event EventHandler<ArchDocumentEventArgs> DocumentActivated;

        event EventHandler<ArchDocumentEventArgs> DocumentClosed;

        event EventHandler<ArchDocumentEventArgs> CurrentDocumentClosed;

        /// <summary>
        /// The document that DocumentActivated and CurrentDocumentClosed refer to.
        /// </summary>
        IContainer CurrentDocument { get; set; }

        /// <summary>
        /// Called when entities were deleted from the database.
        /// </summary>
        void OnObjectsDeleted(IContainer document, IEnumerable<Guid> ids);

        /// <summary>
        /// Called when entities were created in the database.
        /// </summary>
        void OnObjectsCreated(IContainer document, IEnumerable<Guid> ids);

        /// <summary>
        /// Called when entites changed within single flow
        /// </summary>
        void OnChangesCompleted();

        /// <summary>
        /// End command handler.
        /// </summary>
        void OnCommandEnded();

        /// <summary>
        /// Start command handler.
        /// </summary>
        void OnCommandStarted();

        /// <summary>
        /// Close the document.
        /// </summary>
        void CloseDocument(IContainer document);
    }
}
