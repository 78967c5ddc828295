using System;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ComponentModel
{
    /// <summary>
    /// Does nothing special other than clearing the cached storey long names when the value is set.
    /// </summary>
    class StoreyLongNamePropertyDescriptor : ArchNodePropertyDescriptor
    {
        public StoreyLongNamePropertyDescriptor(INodeStorage nodeStorage, string propertyName, Type propertyType)
            : base(nodeStorage, propertyName, propertyType)
        {
        }

        /// <summary>
        /// The base implementation writes the value first; clearing the cache afterwards means the
        /// next read rebuilds it from the new value.
        /// </summary>
        protected override void SetValueCore(object component, object value, NodeStorageTransaction transaction)
        {
            base.SetValueCore(component, value, transaction);
            ArchApp.ClearStoreyLongNamesAppCache();
        }
    }
}
