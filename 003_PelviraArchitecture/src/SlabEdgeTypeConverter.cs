using System.Collections.Generic;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
    /// <summary>Type converter for localized input in PropertyGrids of McSlabEdge TypeC property Type.</summary>
    internal class SlabEdgeTypeConverter : LocalizeableEnumTypeConverter<SlabEdgeType>
    {
        /// <summary>Enum and corresponding Localized Name.</summary>
        protected override Dictionary<SlabEdgeType, string> LocalizedNames
        {
            // Every SlabEdgeType member needs an entry, or listing the standard values throws.
            get { return new Dictionary<SlabEdgeType, string>() { { SlabEdgeType.Custom, Resources.SlabEdgeType_Custom }, { SlabEdgeType.Perpendicular, Resources.SlabEdgeType_Perpendicular }, { SlabEdgeType.Vertical, Resources.SlabEdgeType_Vertical } }; }
        }
    }
}
