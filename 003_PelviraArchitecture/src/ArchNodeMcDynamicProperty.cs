/*
 * Base for dynamic properties attached to architecture nodes. The owner, name, display name and
 * value type are fixed at construction and returned by the McDynamicProperty overrides. The
 * generic subclass lets derived properties read the owner as its concrete node type.
 */
using System;

namespace Pelvira.Architecture
{
    abstract class ArchNodeMcDynamicProperty : McDynamicProperty
    {
        protected readonly ArchNodeBase _Owner;

        private readonly string _name;
        private readonly string _displayName;
        private readonly Type _propertyType;

        protected ArchNodeMcDynamicProperty(ArchNodeBase owner, string name, string displayName, Type propertyType)
        {
            _Owner = owner;
            _name = name;
            _displayName = displayName;
            _propertyType = propertyType;
        }

        public ArchNodeBase Owner
        {
            get { return _Owner; }
        }

        public override string Name
        {
            get { return _name; }
        }

        public override string DisplayName
        {
            get { return _displayName; }
        }

        public override Type PropertyType
        {
            get { return _propertyType; }
        }
    }

    abstract class ArchNodeMcDynamicProperty<T> : ArchNodeMcDynamicProperty where T : ArchNodeBase
    {
        protected ArchNodeMcDynamicProperty(T owner, string name, string displayName, Type propertyType) 
            : base(owner, name, displayName, propertyType)
        {
        }

        /// <summary>
        /// Hides the base Owner with a cast to T. The cast holds because the only constructor
        /// accepts a T.
        /// </summary>
        protected T Owner
        {
            get { return (T)_Owner; }
        }
    }
}
