/*
 * Contract for the storage behind an architecture node: identity and name, two separate property
 * sets, Prj and Obj, each with get, set, remove and name listing, child and ancestor lookup, copy,
 * move and erase, links and groups, transaction activation, and binding to McDbEntity drawing
 * entities.
 */
using System;
using System.Collections.Generic;
using Pelvira.DataServices;
using Pelvira.DatabaseServices;
using Brilelio.Interfaces;

namespace Pelvira.Architecture.Persistance
{
    internal interface INodeStorage
    {
        Guid Id { get; }

        string Name { get; set; }

        object GetPrjProperty(string propertyName);

        object GetObjProperty(string propertyName);

        void SetPrjProperty(string propertyName, object value);

        void SetObjProperty(string propertyName, object value);

        void RemovePrjProperty(string propertyName);

        void RemoveObjProperty(string propertyName);

        INodeStorage AddChild(ArchNodeBase node);

        IEnumerable<T> GetChildren<T>(bool bDeep) where T : ArchNodeBase;

        /// <summary>
        /// startingNode chooses Self or Parent as the first node examined.
        /// </summary>
        T GetFirstAncestor<T>(HierarchyAscendStartsWith startingNode) where T : ArchNodeBase;

        void Erase(bool bEraseDrawingEntities);

        T Get<T>(Guid id) where T : ArchNodeBase;

        ArchNodeBase CopyNode(INodeStorage newParent);

        void Move(INodeStorage newParent);

        ArchNodeBase LinkTo { get; set; }
        
        IEnumerable<T> GetLinks<T>() where T: ArchNodeBase;

        IEnumerable<T> GetGroup<T>() where T : ArchNodeBase;

        void SetGroup<T>(IEnumerable<T> items) where T : ArchNodeBase;

        IEnumerable<string> GetPrjPropertyNames();

        IEnumerable<string> GetObjPropertyNames();

        ArchNodeBase ArchNode { get; set; }
        
        bool IsDefault { get; }

        NodeStorageTransaction Transaction { get; }

        IPlatformCommandExecutor CommandExecutor { get; }

        string NodeType { get; set; }

        bool TryActivate(NodeStorageTransaction transaction);

        void Deactivate(bool isCommit);

        /// <summary>
        /// Only Prj properties expose an IMcProperty descriptor; Obj properties have no such
        /// accessor here.
        /// </summary>
        IMcProperty GetPrjPropertyDescriptor(string propertyName);

        void SetObject(McDbEntity dbEntity, int iIdx, string insertionName, string namedNodeId);

        void UpdateObject(McDbEntity dbEntity, ProductNodeBase mainProduct, string namedNodeId);

        McDbEntity GetDbEntity();

        ArchNodeBase GetNodeOf(McDbEntity dbEntity, string namedNodeId);

        bool HasAnyDbEntity(bool bDeep);
    }
}
