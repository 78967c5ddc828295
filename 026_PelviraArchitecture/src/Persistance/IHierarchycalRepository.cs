/*
 * Declares the storage contract behind an architecture node. It covers identity, name and node
 * type, plus two separate property sets, prj and obj, each with get, set, remove and name listing;
 * obj properties also get a per-property sync mode. It also covers a child hierarchy with typed
 * deep or shallow queries, ancestor lookup, copying, moving and erasing, and link and group
 * relations between nodes. Finally, it binds drawing entities to nodes and activates within a
 * RepositoryTransaction.
 */
using System;
using System.Collections.Generic;
using Brilelio.Interfaces;
using Pelvira.Projects;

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

        IHierarchycalRepository AddChild(ArchNodeBase node);

        IEnumerable<T> GetChildren<T>(bool bDeep) where T : ArchNodeBase;

        /// <summary>
        /// The startingNode argument chooses where the upward search for the first ancestor of type
        /// T begins.
        /// </summary>
        T GetFirstAncestor<T>(HierarchyAscendStartsWith startingNode) where T : ArchNodeBase ;

        void Erase(bool bEraseDrawingEntities);

        T Get<T>(Guid id) where T: ArchNodeBase;

        /// <summary>
        /// Returns the new node created under newParent; Move returns nothing.
        /// </summary>
        ArchNodeBase CopyNode(IHierarchycalRepository newParent);

        void Move(IHierarchycalRepository newParent);
        bool HasInsertions(bool bDeep);

        ArchNodeBase LinkTo { get; set; }

        IEnumerable<T> GetLinks<T>() where T : ArchNodeBase;

        IEnumerable<T> GetGroup<T>() where T : ArchNodeBase;

        void SetGroup<T>(IEnumerable<T> items) where T : ArchNodeBase;

        IMcProperty GetPrjPropertyDescriptor(string propertyName);

        IEnumerable<string> GetPrjPropertyNames();

        IEnumerable<string> GetObjPropertyNames();

        /// <summary>
        /// Returns a bool that reports whether activation within the given transaction succeeded;
        /// Deactivate's flag tells it whether to commit.
        /// </summary>
        bool TryActivate(RepositoryTransaction transaction);

        void Deactivate(bool isCommit);

        RepositoryTransaction Transaction { get; }

        ArchNodeBase ArchNode { get; set; }

        IDbEntity GetDbEntity();

        bool IsDefault { get; }

        void SetObject(IDbEntity pEnt, int iIdx, string insertionName, string namedNodeId);

        ArchNodeBase GetNodeOf(IDbEntity dbEntity, string namedNodeId);

        void UpdateObject(IDbEntity dbEntity, StoreyObjectNode mainObject, string namedNodeId);

        Guid GetOwnerDocumentId();

        IPlatformCommandExecutor CommandExecutor { get; }
    }
}
