/*
 * Declares a store of tree node state: expansion flags keyed by ComplexGuid, selection flags
 * scoped by a root Guid, a working document id, per-document clearing and a lock on selected
 * items.
 */
using System;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture.ViewModels
{
    internal interface ITreeItemViewModelNodeStateManager
    {
        Guid WorkingDocumentId { get; set; }

        void ClearForDocument(Guid documentId);

        void SetIsExpanded(ComplexGuid nodeId, bool isExpanded);

        bool TryGetIsExpanded(ComplexGuid nodeId, out bool isExpanded);

        void SetIsSelectedNode(Guid rootGuid, ComplexGuid nodeId, bool isSelected);

        bool IsSelectedNode(Guid rootGuid, ComplexGuid nodeId);

        IDisposable LockSelectedItems();
    }
}
