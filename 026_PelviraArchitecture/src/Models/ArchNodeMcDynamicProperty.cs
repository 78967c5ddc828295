/*
 * Base classes for properties exposed on architecture nodes, as McDynamicProperty instances. Each
 * property holds its owner node, name, display name and value type, all fixed at construction. The
 * generic subclass narrows Owner to a specific node type T, so subclasses can use members of their
 * node type without casting.
 */
using System;
using Pelvira.Architecture;
using Pelvira.Architecture.Ifc;

using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture.Models
{
    /// <summary>
    /// Базовый класс для свойств узлов.
    /// </summary>
    internal abstract class ArchNodeMcDynamicProperty : McDynamicProperty
    {
        /// <summary>
        /// Ссылка на узел владелец свойства 
        /// </summary>
        protected readonly ArchNodeBase _Owner;
        /// <summary>
        /// These three values are returned unchanged by Name, DisplayName and PropertyType.
        /// </summary>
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

        /// <summary>
        /// This is exposed publicly as ArchNodeBase, and the generic subclass hides it with a typed
        /// version.
        /// </summary>
        public ArchNodeBase Owner { get { return _Owner; } }

        /// <inheritdoc />
        public override string Name { get { return _name; } }
        /// <inheritdoc />
        public override string DisplayName { get { return _displayName; } }
        /// <inheritdoc />
        public override Type PropertyType { get { return _propertyType; } }
    }

    /// <summary>
    /// Базовый класс для свойств узлов.
    /// </summary>
    /// <typeparam name="T">Ожидаемый тип узла.</typeparam>
    internal abstract class ArchNodeMcDynamicProperty<T> : ArchNodeMcDynamicProperty where T:ArchNodeBase
    {
        /// <summary>
        /// The owner must already be a T, which is what the typed Owner getter casts back to.
        /// </summary>
        protected ArchNodeMcDynamicProperty(T owner, string name, string displayName, Type propertyType)
            : base(owner, name, displayName, propertyType)
        {
        }

        /// <summary>
        /// This hides the base Owner with new, so the type seen depends on the static type of the
        /// reference.
        /// </summary>
        protected new T Owner
        {
            // The cast succeeds for instances of this class because its only constructor accepts a
            // T.
            get { return (T) _Owner; }
        }
    }
}
