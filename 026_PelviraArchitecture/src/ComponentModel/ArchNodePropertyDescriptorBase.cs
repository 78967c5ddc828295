using System.ComponentModel;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ComponentModel
{
    /// <summary> Базовый класс для PropertyDescriptor, определяющего свойство ноды.
    /// </summary>
    internal abstract class ArchNodePropertyDescriptorBase : PropertyDescriptorBase
    {
        /// <summary>
        /// Storage of the node whose property this descriptor exposes.
        /// </summary>
        public abstract INodeStorage OwnerNodeStorage { get; }

        /// <summary>
        /// The property name is passed unchanged to the base descriptor.
        /// </summary>
        protected ArchNodePropertyDescriptorBase(string propertyName) : base(propertyName) { }
    }
}
