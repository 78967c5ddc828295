/*
 * Presents an object's material layers as a single property whose value is a collection node,
 * converted to and from text by the material-group converter. Reads wrap the owner's current
 * materials in a named collection. Writes copy the materials and the reversal flag back to the
 * owner.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Pelvira.Architecture.ComponentModel;

namespace Pelvira.Architecture.Models {
    internal class MaterialLayerCollectionProperty : PropertyDescriptorBase {
        readonly IMaterialLayersObject _owner;
        readonly MaterialGroupNode _materialGroup;

        public MaterialLayerCollectionProperty(IMaterialLayersObject owner, string propertyName, MaterialGroupNode materialGroup)
            : base(propertyName) {
            _owner = owner;
            _materialGroup = materialGroup;
        }

        public override string DisplayName { get { return Properties.Resources.StyleMaterials_PropertyName; } }

        public override TypeConverter Converter {
            // Names and ids are resolved against the owner's material group.
            get { return new MaterialLayerCollectionNodeConverter(_materialGroup); }
        }

        public override bool IsReadOnly { get { return false; } }

        public override Type PropertyType { get { return typeof(IMaterialLayerCollectionNode); } }

        /// <summary>
        /// The component argument is ignored; the value always comes from the owner passed to the
        /// constructor.
        /// </summary>
        public override object GetValue(object component) {
            if (_owner == null) {
                return null;
            }
            var materials = _owner.Materials;
            // With no materials the empty placeholder is returned, matching the first choice the
            // converter offers.
            if (!materials.Any()) {
                return new EmptyMaterialLayerColleciton();
            }
            var name = ARRoot.GenerateMaterialCollectionName(materials);
            var collectionNode = new PocoMaterialLayerCollection(materials, name);
            return collectionNode;
        }

        public override void SetValue(object component, object value) {
            if (_owner == null) {
                return;
            }
            var collection = value as IMaterialLayerCollectionNode;
            // Values that are not collection nodes, including null, are ignored without error.
            if (collection == null) {
                return;
            }
            _owner.Materials = collection.Materials;
            _owner.ComponentsAreReversed = collection.ComponentsAreReversed;
        }
    }
}
