/*
 * Holds an item's architecture data as four name-to-value property bags and a list of materials.
 * The parameterless constructor leaves all five collections empty. The native constructor first
 * chains to it, then fills each bag through Fill and appends one material per native entry. The
 * public properties return the backing collections themselves, so a caller that adds or removes
 * entries changes this object directly.
 */
using System.Collections.Generic;

namespace Pelvira.Bim
{
    public class ArchData
    {
        Dictionary<string, object> _ProjectProperties;
        Dictionary<string, object> _ObjectProperties;
        Dictionary<string, object> _PositionProperties;
        Dictionary<string, object> _StyleProperties;
        List<ArchMaterial> _Materials;

        public ArchData()
        {
            _ProjectProperties = new Dictionary<string, object>();
            _ObjectProperties = new Dictionary<string, object>();
            _PositionProperties = new Dictionary<string, object>();
            _StyleProperties = new Dictionary<string, object>();
            _Materials = new List<ArchMaterial>();
        }

        /// <summary>
        /// Copies the architecture data of a native item: each bag's names and values, and the
        /// materials with their name, width and colour.
        /// </summary>
        internal unsafe ArchData(McArchData* data) : this()
        {
            Fill(_ProjectProperties, &data->ProjectProperties);
            Fill(_ObjectProperties, &data->ObjectProperties);
            Fill(_PositionProperties, &data->PositionProperties);
            Fill(_StyleProperties, &data->StyleProperties);
            // Materials are reached by pointer arithmetic from Data, so Count must not exceed the
            // entries that buffer actually holds.
            for (int i = 0; i < data->Materials.Count; i++)
            {
                McArchMaterial* m = data->Materials.Data + i;
                _Materials.Add(new ArchMaterial(BimCvt.convert(Module1.bcx(&m->Name)), m->Width, BimCvt.convert(m->Color)));
            }
        }

        // A native property is its name string, its category string and, at 8, its value.
        static unsafe void Fill(Dictionary<string, object> bag, du* properties)
        {
            // The loop bound comes from Module1.bdg and is evaluated again on every pass, not
            // cached.
            for (int i = 0; i < Module1.bdg(properties); i++)
            {
                McBimProperty* p = Module1.bdf(properties, i);
                // The indexer assignment keeps the last value for a name that appears twice, where
                // Add would throw. The name is the string at offset 0 of the property.
                bag[BimCvt.convert(Module1.bcx((McsStringW*)p))] = BimCvt.convertVariantToObject((MCSVariant*)((byte*)p + 8));
            }
        }

        public IDictionary<string, object> ProjectProperties { get { return _ProjectProperties; } }
        public IDictionary<string, object> ObjectProperties { get { return _ObjectProperties; } }
        public IDictionary<string, object> PositionProperties { get { return _PositionProperties; } }
        public IDictionary<string, object> StyleProperties { get { return _StyleProperties; } }
        public ICollection<ArchMaterial> Materials { get { return _Materials; } }
    }
}
