/*
 * Turns material layer collections into stored ids and back for one style property. On write,
 * SetValueCore turns the incoming value into an IMaterialLayerCollectionNode and registers it in
 * the material group if needed. It then stores only that collection's Id through the base
 * descriptor. On read, GetValueCore takes the stored value and runs it through the same conversion
 * in GetMaterialNodeFrom. Problems are reported through ErrorManager.OutputMessage, not by
 * throwing.
 */
using System;
using System.ComponentModel;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
    internal class MaterialLayerCollectionStyleProperty : StyleProperty
    {
        /// <summary>
        /// Material group for the style's category. It backs the converter that resolves stored
        /// values, and it receives collections that are not yet registered.
        /// </summary>
        private readonly MaterialGroupNode _materialGroup;
        public MaterialLayerCollectionStyleProperty(string propertyName, StyleNode ownerStyle, MaterialGroupNode materialGroup)
            : base(ownerStyle, propertyName, typeof(IMaterialLayerCollectionNode))
        {
            _materialGroup = materialGroup;
        }

        public override string DisplayName { get { return "StyleMaterials"; } }

        public override TypeConverter Converter
        {
            // Each access builds a new converter bound to the same material group.
            // GetMaterialNodeFrom uses it for any value that is not already a node.
            get { return new MaterialLayerCollectionNodeConverter(_materialGroup); }
        }

        public override Type PropertyType { get { return typeof(IMaterialLayerCollectionNode); } }

        protected override void SetValueCore(object component, object val, NodeStorageTransaction transaction)
        {
            // A null or unconvertible value gives null here, and then nothing is written.
            IMaterialLayerCollectionNode materials = GetMaterialNodeFrom(val);

            if (materials != null)
            {
                // set to a persisted value if and only if the materials are not empty AND NOT already persistent (else id_propertie will be wrong)
                if (!(materials is EmptyMaterialLayerColleciton) && !_materialGroup.HasMaterials(materials))
                {
                    // Add returns the group's own registered collection, which replaces the
                    // incoming one. The Id stored below therefore belongs to the group's entry. If
                    // Add returns null, nothing is stored.
                    materials = _materialGroup.Add(materials.Materials, materials.Name);
                }

                if (materials != null)
                {
                    // Storage keeps only the Id, not the node. A later read depends on the
                    // converter turning that Id back into a collection.
                    base.SetValueCore(component, materials.Id, transaction);
                }
            }
        }

        protected override object GetValueCore(object component, NodeStorageTransaction transaction)
        {
            object persistedValue = GetPersistedValue(component, transaction);
            // The stored Id goes back through GetMaterialNodeFrom, which mirrors how SetValueCore
            // stored it.
            return GetMaterialNodeFrom(persistedValue);
        }

        private object GetPersistedValue(object component, NodeStorageTransaction transaction)
        {
            object val = base.GetValueCore(component, transaction);
            if (val == null)
            {
                ErrorManager.OutputMessage($"An attempt to get a value from the unexisting property {GetType()}");
                return null;
            }
            return val;
        }

        private IMaterialLayerCollectionNode GetMaterialNodeFrom(object val)
        {
            if (val == null)
            {
                ErrorManager.OutputMessage($"An attempt to get materials for {GetType().Name} from a null property value.");
                return null;
            }

            // A value that already implements IMaterialLayerCollectionNode is returned unchanged,
            // and the converter is never consulted.
            IMaterialLayerCollectionNode materialNode = val as IMaterialLayerCollectionNode;
            // if the val is not IMaterialNode, use converter, else use a value as a material node
            if (materialNode == null)
            {
                TypeConverter converter = Converter;
                if (converter == null)
                {
                    ErrorManager.OutputMessage($"MaterialLayerCollectionNode TypeConverter should be returned by Converter property for {typeof(MaterialLayerCollectionStyleProperty)}");
                }

                if (!converter.CanConvertFrom(val.GetType()))
                {
                    // convert type cannot convert current type.
                    ErrorManager.OutputMessage($"An attempt to set a property {GetType().Name} to a value {val} of an unsupported type {val.GetType().Name}.");
                }

                if (converter != null)
                {
                    // The `as` cast turns any converter result of another type into null. The
                    // check below then reports that null.
                    materialNode = converter.ConvertFrom(val) as IMaterialLayerCollectionNode;
                }
            }

            if (materialNode == null)
            {
                ErrorManager.OutputMessage($"An attempt to set a property {GetType()} to a value that cannot be converted to type {typeof(IMaterialLayerCollectionNode)}.");
            }
            return materialNode;
        }
    }
}
