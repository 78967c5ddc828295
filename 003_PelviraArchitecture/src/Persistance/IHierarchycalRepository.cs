/*
 * Contract for the storage entry behind one architecture node in a hierarchy. It keeps two
 * separate named property stores, one for project properties and one for object properties. It
 * reaches child, ancestor, linked and grouped nodes, each typed by ArchNodeBase. Work is done
 * inside a repository transaction that is entered with TryActivate and left with Deactivate. The
 * entry also binds its node to a drawing entity and reports the owning document.
 */
using System;
using System.Collections.Generic;
using Pelvira.DatabaseServices;
using Multicad.Drawing;
using Pelvira.Projects;
using Brilelio.Interfaces;

namespace Pelvira.Architecture.Persistance
{
    internal interface IHierarchycalRepository
    {
        Guid Id { get; }
        string Name { get; set; }
        string NodeType { get; set; }

        object GetPrjProperty(string propertyName);
        object GetObjProperty(string propertyName);
        void SetPrjProperty(string propertyName, object value);
        void SetObjProperty(string propertyName, object value);
        void SetObjPropertySyncMode(string propertyName, McObjNode.PropertySyncType syncMode);
        void RemovePrjProperty(string propertyName);
        void RemoveObjProperty(string propertyName);

        /// <summary>
        /// Returns a repository, not a node, for the added child, so callers can go on working at
        /// the child's level.
        /// </summary>
        IHierarchycalRepository AddChild(ArchNodeBase node);
        IEnumerable<T> GetChildren<T>(bool deep) where T : ArchNodeBase;
        /// <summary>
        /// The startingNode value decides whether the node itself may match T or whether only its
        /// ancestors are checked.
        /// </summary>
        T GetFirstAncestor<T>(HierarchyAscendStartsWith startingNode) where T : ArchNodeBase;
        void Erase(bool eraseDrawingEntities);
        T Get<T>(Guid id) where T : ArchNodeBase;
        ArchNodeBase CopyNode(IHierarchycalRepository newParent);
        void Move(IHierarchycalRepository newParent);
        bool HasInsertions(bool deep);

        ArchNodeBase LinkTo { get; set; }
        IEnumerable<T> GetLinks<T>() where T : ArchNodeBase;

        IEnumerable<T> GetGroup<T>() where T : ArchNodeBase;

        void SetGroup<T>(IEnumerable<T> items) where T : ArchNodeBase;

        IMcProperty GetPrjPropertyDescriptor(string propertyName);

        IEnumerable<string> GetPrjPropertyNames();

        IEnumerable<string> GetObjPropertyNames();

        /// <summary>
        /// TryActivate reports through its result whether the transaction could be entered, and the
        /// flag passed to Deactivate selects a commit.
        /// </summary>
        bool TryActivate(RepositoryTransaction transaction);
        void Deactivate(bool isCommit);
        RepositoryTransaction Transaction { get; }
        ArchNodeBase ArchNode { get; set; }

        McDbEntity GetObject();
        /// <summary>
        /// Links a drawing entity together with an index, an insertion name and a named node id.
        /// GetNodeOf then resolves an entity back to a node using the same kind of id.
        /// </summary>
        void SetObject(McDbEntity pEnt, int iIdx, string insertionName, string namedNodeId);

        ArchNodeBase GetNodeOf(McDbEntity dbEntity, string namedNodeId);

        void UpdateObject(McDbEntity dbEntity, StoreyObjectNode mainObject, string namedNodeId);

        Guid GetOwnerDocumentId();

        IPlatformCommandExecutor CommandExecutor { get; }
    }
}
