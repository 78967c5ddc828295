/*
 * Remembers, per document, which tree items are selected and which are expanded, so rebuilt tree
 * view models can restore that state. Items are keyed by a ComplexGuid built from a node Guid and
 * a secondary string. Every read and write goes through WorkingDocumentId, which callers must set
 * to the active document first. Selection is further grouped by root id, while expansion is not. A
 * shared instance is created lazily and can be replaced, and LockSelectedItems returns a scope
 * during which selection changes are ignored.
 */
using System;
using System.Collections.Generic;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture.ViewModels
{
    internal class TreeItemViewModelNodeStateManager : ITreeItemViewModelNodeStateManager
    {
        private static ITreeItemViewModelNodeStateManager _GInstance;
        /// <summary>
        /// Document id, then root id, then the set of selected items under that root.
        /// </summary>
        private readonly Dictionary<Guid, Dictionary<Guid, HashSet<ComplexGuid>>> _activeNodes =
            new Dictionary<Guid, Dictionary<Guid, HashSet<ComplexGuid>>>();
        /// <summary>
        /// Document id, then item, then its expanded flag. A missing entry means no recorded state,
        /// which is different from a stored false.
        /// </summary>
        private readonly Dictionary<Guid, Dictionary<ComplexGuid, Boolean>> _expandedNodes =
            new Dictionary<Guid, Dictionary<ComplexGuid, bool>>();

        private TreeItemViewModelNodeStateManager()
        {
        }

        public static ITreeItemViewModelNodeStateManager Instance
        {
            get
            {
                // Assigning null through the setter makes the next read create a fresh, empty
                // manager.
                return _GInstance ?? (_GInstance = new TreeItemViewModelNodeStateManager());
            }
            set { _GInstance = value; }
        }

        public Guid WorkingDocumentId { get; set; }

        public bool SelectedItemsAreLocked { get; set; }

        /// <summary>
        /// Returns false when the document or the root has no entry, without creating either.
        /// </summary>
        public bool IsSelectedNode(Guid rootId, Guid nodeId, string secondaryId)
        {
            Dictionary<Guid, HashSet<ComplexGuid>> subDict;
            HashSet<ComplexGuid> idSet;
            return _activeNodes.TryGetValue(WorkingDocumentId, out subDict)
                   && subDict.TryGetValue(rootId, out idSet)
                   && idSet.Contains(new ComplexGuid(nodeId, secondaryId));
        }

        public void SetIsSelectedNode(Guid rootId, Guid nodeId, string secondaryId, bool isSelected)
        {
            // While locked, both selecting and deselecting are ignored without any signal to the
            // caller.
            if (SelectedItemsAreLocked)
            {
                return; // никаких действий при такой блокировке
            }

            Dictionary<Guid, HashSet<ComplexGuid>> subDict;
            if (!_activeNodes.TryGetValue(WorkingDocumentId, out subDict))
            {
                subDict = new Dictionary<Guid, HashSet<ComplexGuid>>();
                _activeNodes[WorkingDocumentId] = subDict;
            }

            HashSet<ComplexGuid> idSet;
            if (!subDict.TryGetValue(rootId, out idSet))
            {
                idSet = new HashSet<ComplexGuid>();
                subDict[rootId] = idSet;
            }

            // Adding an item that is already present, or removing one that is absent, leaves the
            // set unchanged.
            var item = new ComplexGuid(nodeId, secondaryId);
            if (isSelected)
            {
                idSet.Add(item);
            }
            else
            {
                idSet.Remove(item);
            }
        }

        /// <summary>
        /// Returns true only when a value was recorded, so the caller can apply its own default
        /// otherwise. isExpanded is false in that case.
        /// </summary>
        public bool TryGetIsExpanded(Guid nodeId, string secondaryId, out bool isExpanded)
        {
            isExpanded = false;
            var item = new ComplexGuid(nodeId, secondaryId);
            Dictionary<ComplexGuid, Boolean> subDict;
            if (_expandedNodes.TryGetValue(WorkingDocumentId, out subDict)
                && subDict.TryGetValue(item, out isExpanded))
            {
                return true;
            }
            return false;
        }

        public void SetIsExpanded(Guid nodeId, string secondaryId, bool isExpanded)
        {
            Dictionary<ComplexGuid, Boolean> subDict;
            if (!_expandedNodes.TryGetValue(WorkingDocumentId, out subDict))
            {
                subDict = new Dictionary<ComplexGuid, Boolean>();
                _expandedNodes[WorkingDocumentId] = subDict;
            }

            var item = new ComplexGuid(nodeId, secondaryId);
            subDict[item] = isExpanded;
        }

        /// <summary>
        /// Drops both kinds of state for the document. WorkingDocumentId is left unchanged.
        /// </summary>
        public void ClearForDocument(Guid documentId)
        {
            _activeNodes.Remove(documentId);
            _expandedNodes.Remove(documentId);
        }

        public IDisposable LockSelectedItems()
        {
            return new LockSelectedItemsDisposable(this);
        }

        /// <summary>
        /// Dispose restores the lock value seen at creation rather than clearing it, so nested
        /// locks unwind correctly. For example, with an outer and an inner lock, disposing the
        /// inner one leaves the manager locked.
        /// </summary>
        private class LockSelectedItemsDisposable : IDisposable
        {
            private TreeItemViewModelNodeStateManager _manager;
            private bool _lockedState;

            public LockSelectedItemsDisposable(TreeItemViewModelNodeStateManager manager)
            {
                _manager = manager;
                if (_manager != null)
                {
                    _lockedState = _manager.SelectedItemsAreLocked;
                    _manager.SelectedItemsAreLocked = true;
                }
            }

            #region IDisposable Members

            public void Dispose()
            {
                if (_manager != null)
                {
                    _manager.SelectedItemsAreLocked = _lockedState;
                }
            }

            #endregion
        }
    }
}
