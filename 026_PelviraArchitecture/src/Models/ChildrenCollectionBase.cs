/*
 * Base for lightweight views over an owner node's children of one type. Enumeration goes to the
 * owner's node storage on every call. Derived classes supply CreateCore, which makes a new child
 * under the owner; their Create methods then name it.
 */
using Pelvira.Architecture.Persistance;
using System.Collections;
using System.Collections.Generic;

namespace Pelvira.Architecture.Models {
    /// <summary>
    /// Коллекция дочерних объектов <typeparamref name="TChildNode"/> для объекта <typeparamref name="TOwnerNode"/>.
    /// </summary>
    internal abstract class ChildrenCollectionBase<TOwnerNode, TChildNode> : IEnumerable<TChildNode> 
        where TOwnerNode : ArchNodeBase
        where TChildNode : ArchNodeBase {
        #region Fields
        /// <summary>
        /// Родительский объект.
        /// </summary>
        protected readonly TOwnerNode _Owner;
        #endregion

        #region Methods
        /// <summary>
        /// May return null; the derived Create methods then return null without naming the child.
        /// </summary>
        protected abstract TChildNode CreateCore();
        #endregion

        #region Constructors
        protected ChildrenCollectionBase(TOwnerNode owner) {
            _Owner = owner;
        }
        #endregion

        #region IEnumerable<TChildNode> Members
        public IEnumerator<TChildNode> GetEnumerator() {
            // Nothing is cached, so children added or erased after the view was made appear in the
            // next enumeration.
            return _Owner.NodeStorage.GetChildren<TChildNode>(false).GetEnumerator();
        }
        #endregion

        #region IEnumerable
        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
        #endregion
    }
}
