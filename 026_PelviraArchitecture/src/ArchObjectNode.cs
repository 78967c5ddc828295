/*
 * Base class for nodes that stand for CAD objects: it reads and writes object properties through
 * the node's repository and links the node to a database entity. Getters fetch the raw value from
 * the repository and let GetPropertyBase convert it to T. Setters route through
 * ArchNodeBase.SetObjPropertyCore. Each subclass supplies NamedNodeId, which both binding and
 * updating pass to the repository.
 */
using System.Collections.Generic;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture
{
  /// <summary>
  /// Базовый класс для узлов, представляющих объекты САПР
  /// </summary>
  internal abstract class ArchObjectNode : ProjectArchNodeBase
  {
    /// <summary>
    /// Узел-конструктор из репозитория.
    /// </summary>
    /// <param name="nodeRepository">Репозиторий, из которого считываются данные узла</param>
    protected ArchObjectNode(IHierarchycalRepository nodeRepository)
      : base(nodeRepository)
    {
    }

    /// <summary>
    /// Узел-конструктор из родителя.
    /// </summary>
    /// <param name="parent">Родительский узел</param>
    protected ArchObjectNode(ArchNodeBase parent)
      : base(parent)
    {
    }

        /// <summary>
        /// Key that each subclass supplies. BindObject and UpdateObject both send it to the
        /// repository, so it must be valid before either is called.
        /// </summary>
        protected abstract string NamedNodeId { get; }

        internal T GetObjProperty<T>(string propertyName)
        {
            // The repository's raw value and the property name go to GetPropertyBase, which
            // produces the typed result.
            return this.GetPropertyBase<T>(propertyName, this.NodeRepository.GetObjProperty(propertyName));
        }

        internal T GetObjProperty<T>(string propertyName, T defaultValue)
        {
            // The lambda captures defaultValue and hands it to GetPropertyBase as a fallback,
            // instead of passing the value directly.
            return this.GetPropertyBase<T>(propertyName, this.NodeRepository.GetObjProperty(propertyName), () => defaultValue);
        }

    internal void SetObjProperty<T>(string propertyName, T value)
      where T : struct
    {
            // Limited to value types; strings go through the separate overload below.
            ArchNodeBase.SetObjPropertyCore(this, propertyName, value);
    }

    internal void SetObjProperty(string propertyName, string value)
    {
            // A null string is written as an empty string.
            ArchNodeBase.SetObjPropertyCore(this, propertyName, value ?? string.Empty);
        }

        public virtual IEnumerable<string> GetObjPropertyNamesToSynchronizeFromEntityToNode()
        {
            // By default, every object property name the repository knows is offered for
            // synchronization. Overrides can narrow the set.
            return this.NodeRepository.GetObjPropertyNames();
        }

    #region Binding/Update

        public void BindObject(IDbEntity dbEntity)
        {
            // Binds with a fixed 0 and an empty string as the middle arguments.
            this.NodeRepository.SetObject(dbEntity, 0, string.Empty, this.NamedNodeId);
        }

        public void UpdateObject(IDbEntity dbEntity, StoreyObjectNode mainObject)
        {
            this.NodeRepository.UpdateObject(dbEntity, mainObject, this.NamedNodeId);
        }

    #endregion
  }
}
