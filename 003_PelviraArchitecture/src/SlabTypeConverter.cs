using System.Collections.Generic;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
    /// <summary>Type Converter for localized input in PropertyGrids of McSlab properties Type.</summary>
    internal class SlabTypeConverter : LocalizeableEnumTypeConverter<SlabType>
    {
        /// <summary>Enum and corresponding Localized Name.</summary>
        protected override Dictionary<SlabType, string> LocalizedNames
        {
            // Built anew on each access, so a change of UI culture is picked up by the next
            // conversion.
            get { return new Dictionary<SlabType, string>() { { SlabType.Floor, Resources.SlabType_Floor }, { SlabType.Roof, Resources.SlabType_Roof }, { SlabType.BaseSlab, Resources.SlabType_BaseSlab } }; }
        }
    }
}
