/*
 * Base for nodes tied to a drawing entity. It reads and writes object-level properties through
 * NodeRepository, kept apart from the project-level properties of ArchNodeBase, and it binds or
 * updates the entity under the key each subclass supplies as NamedNodeId. Property reads pass the
 * raw repository value to GetPropertyBase for conversion.
 */
using System.Collections.Generic;
using Pelvira.Architecture.Tools;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture
{
    internal abstract class ArchObjectNode : ProjectArchNodeBase
    {
        internal T GetObjProperty<T>(string propertyName)
        {
            return GetPropertyBase<T>(propertyName, NodeRepository.GetObjProperty(propertyName));
        }

        internal T GetObjProperty<T>(string propertyName, T defaultValue)
        {
            return GetPropertyBase(propertyName, NodeRepository.GetObjProperty(propertyName), () => defaultValue);
        }

        internal void SetObjProperty<T>(string propertyName, T value) where T : struct
        {
            NodeRepository.SetObjProperty(propertyName, value);
        }

        /// <summary>
        /// A null string is stored as string.Empty, so a later read gives an empty string, not
        /// null.
        /// </summary>
        internal void SetObjProperty(string propertyName, string value)
        {
            NodeRepository.SetObjProperty(propertyName, value??string.Empty);
        }

        /// <summary>
        /// By default every object property name the repository holds is synchronized; subclasses
        /// can override this to narrow the set.
        /// </summary>
        public virtual IEnumerable<string> GetObjPropertyNamesToSynchronizeFromEntityToNode()
        {
            return NodeRepository.GetObjPropertyNames();
        }

        protected ArchObjectNode(Persistance.IHierarchycalRepository nodeRepository) : base(nodeRepository)
        {
        }

        protected ArchObjectNode(ArchNodeBase parent) : base(parent)
        {
        }

        protected abstract string NamedNodeId { get; }

        public void BindObject(McDbEntity dbEntity)
        {
            NodeRepository.SetObject(dbEntity, 0, string.Empty, NamedNodeId);
        }

        public void UpdateObject(McDbEntity dbEntity, StoreyObjectNode mainObject)
        {
            NodeRepository.UpdateObject(dbEntity, mainObject, NamedNodeId);
        }
    }
}
