using System;
using System.Collections.Generic;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Synced properties use the storage's object properties (GetObjProperty/SetObjProperty), kept
    /// apart from the project properties that GetProperty reads. Conversion follows the same rules.
    /// </summary>
    abstract class SyncedObjectNodeBase : ProjectArchNodeBase
    {
        protected abstract string NamedNodeId { get; }


        protected SyncedObjectNodeBase(INodeStorage nodeStorage)
            : base(nodeStorage)
        {
        }

        protected SyncedObjectNodeBase(ArchNodeBase parent)
            : base(parent)
        {
        }

        protected T GetSyncedProperty<T>(string propertyName)
        {
            return ConvertPropertyValue<T>(propertyName, NodeStorage.GetObjProperty(propertyName));
        }


        protected T GetSyncedProperty<T>(
            string propertyName,
            T defaultValue)
        {
            return ConvertPropertyValue(propertyName, NodeStorage.GetObjProperty(propertyName), () => defaultValue);
        }


        protected void SetSyncedProperty<T>(
            string propertyName,
            T value)
        {
            SetSyncedPropertyCore(propertyName, value);
        }


        protected void SetSyncedProperty(
            string propertyName,
            string value)
        {
            // Null is stored as an empty string.
            SetSyncedPropertyCore(propertyName, value ?? string.Empty);
        }


        private void SetSyncedPropertyCore(string propertyName, Object value)
        {
            var oldValue = NodeStorage.GetObjProperty(propertyName);
            // Only changed values are written, compared with Object.Equals.
            if (ArchNodeBase.ValueChanged(oldValue, value))
            {
                NodeStorage.SetObjProperty(propertyName, value);
            }
        }


        /// <summary>
        /// This method is used when creating object overrides so that at first the object inherits a set of 
        /// properties and then override some of them. To obtain the set of properties to inherit from use
        /// <see cref="INodeStorage.GetObjPropertyNames"/> method. When a newly created object is synchronized
        /// with a solution NamedNode, this set is used first to override entity properties.
        /// </summary>
        public virtual IEnumerable<string> GetSyncedPropertyNamesToSynchronizeFromEntityToNode()
        {
            // By default every stored object property name is returned; derived nodes can override
            // this to narrow the set.
            return NodeStorage.GetObjPropertyNames();
        }
    }
}
