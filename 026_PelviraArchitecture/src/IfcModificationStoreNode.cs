/*
 * Records the state of imported IFC objects as project-level properties, keyed by the object's
 * GUID string. Imported and NotIfc are never stored: SetState removes the key for them, and
 * GetState reads a missing key as Imported. As a result, only objects in other states take up
 * storage. GetStateMap rebuilds the full map from every property name that converts to a non-empty
 * GUID.
 */
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;
using System;
using System.Collections.Generic;

namespace Pelvira.Architecture {
    /// <summary>
    /// Контейнер информации об импортированных и модифицированных объектах IFC.
    /// </summary>
    internal class IfcModificationStoreNode : ArchNodeBase {
        /// <summary>
        /// Конструктор созданного ранее узла.
        /// </summary>
        /// <param name="nodeStorage">Хранилище данных узла.</param>
        public IfcModificationStoreNode(INodeStorage nodeStorage) : base(nodeStorage) {
        }

        /// <summary>
        /// Конструктор нового узла.
        /// </summary>
        public IfcModificationStoreNode(ProjectNode project) : base(project) {
        }

        public IfcNodeState GetState(Guid ifcGuid) {
            // Guid.Empty marks an object that did not come from IFC, so nothing is looked up.
            if(ifcGuid == Guid.Empty) {
                return IfcNodeState.NotIfc;
            }

            var o = NodeStorage.GetPrjProperty(ifcGuid.ToString());
            // A missing key is the default Imported state, which matches SetState removing the key
            // for that state.
            if(o == null) {
                return IfcNodeState.Imported;
            }

            // A boxed int is accepted as well as the enum, because unboxing an int into an
            // int-based enum succeeds. Any other stored value is reported and treated as NotIfc.
            if(!(o is int || o is IfcNodeState)) {
                ErrorManager.OutputMessage($"Неожиданное значение '{o}' сохранено в качестве Guid импортированного ifc-объекта '{ifcGuid}'.");
                return IfcNodeState.NotIfc;
            }
            return (IfcNodeState)o;
        }

        public IDictionary<Guid, IfcNodeState> GetStateMap() {
            var map = new Dictionary<Guid, IfcNodeState>();
            var keys = NodeStorage.GetPrjPropertyNames();
            foreach(var key in keys) {
                // Property names whose conversion yields Guid.Empty are skipped, so unrelated
                // project properties stay out of the map.
                var guid = key.ToGuid();
                if(guid != Guid.Empty) {
                    map[guid] = (IfcNodeState)NodeStorage.GetPrjProperty(key);
                }
            }
            return map;
        }

        public void SetState(Guid ifcGuid, IfcNodeState ifcNodeState) {
            if(ifcGuid == Guid.Empty) {
                return;
            }

            // The key is the GUID in its default lowercase hyphenated form, which is the same form
            // GetState looks up.
            string ifcGuidString = ifcGuid.ToString();
            switch(ifcNodeState) {
            case IfcNodeState.NotIfc:
            case IfcNodeState.Imported: // при этом состоянии просто удаляем информацию, чтобы не хранить её
                NodeStorage.RemovePrjProperty(ifcGuidString);
                break;
            default:
                NodeStorage.SetPrjProperty(ifcGuidString, ifcNodeState);
                break;
            }
        }
    }
}
