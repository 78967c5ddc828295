/*
 * Adds to the shared descriptor base the node storage that owns the described property, which
 * subclasses supply.
 */
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ComponentModel
{
    internal abstract class ArchNodePropertyDescriptorBase : PropertyDescriptorBase
    {
        public abstract INodeStorage OwnerNodeStorage { get; }

        protected ArchNodePropertyDescriptorBase(string propertyName) : base(propertyName)
        {
        }
    }
}
