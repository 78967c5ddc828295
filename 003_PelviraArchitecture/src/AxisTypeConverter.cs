using System.Collections.Generic;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
    /// <summary> Type converter for localized input in PropertyGrids of SlabAxisAllignment properties Type.</summary>
    internal class AxisTypeConverter : LocalizeableEnumTypeConverter<SlabAxisAlignment>
    {
        /// <summary>Enum and corresponding Localized Name.</summary>
        protected override Dictionary<SlabAxisAlignment, string> LocalizedNames
        {
            // Custom must keep its own name here even if it is not offered elsewhere, since
            // GetStandardValues lists every member.
            get { return new Dictionary<SlabAxisAlignment, string>() { { SlabAxisAlignment.Top, Resources.SlabAxisAlignment_Top }, { SlabAxisAlignment.Center, Resources.SlabAxisAlignment_Center }, { SlabAxisAlignment.Bottom, Resources.SlabAxisAlignment_Bottom }, { SlabAxisAlignment.Custom, Resources.SlabAxisAlignment_Custom } }; }
        }
    }
}
