/*
 * Contract that remembers the expanded and selected states of tree items, keyed by GUID and
 * secondary id, for a working document. Selection is also keyed by a root GUID. States can be
 * cleared per document, and a disposable lock is placed over the selected items.
 */
using System;

namespace Pelvira.Architecture.ViewModels
{
    internal interface ITreeItemViewModelNodeStateManager
    {
        Guid WorkingDocumentId { get; set; }
        void ClearForDocument(Guid documentId);
        void SetIsExpanded(Guid guid, string secondaryId, bool isExpanded);
        bool TryGetIsExpanded(Guid guid, string secondaryId, out bool isExpanded);
        void SetIsSelectedNode(Guid rootGuid, Guid guid, string secondaryId, bool isSelected);
        bool IsSelectedNode(Guid rootGuid, Guid guid, string secondaryId);
        IDisposable LockSelectedItems();
    }
}
