using System.Collections.Generic;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
    /// <summary>Type converter for localized input in PropertyGrids of SlabEmbeddedElementType property Type.</summary>
    internal class SlabEmbeddedElementTypeConverter : LocalizeableEnumTypeConverter<SlabEmbeddedElementType>
    {
        /// <summary>Enum and corresponding Localized Name.</summary>
        protected override Dictionary<SlabEmbeddedElementType, string> LocalizedNames
        {
            // Every SlabEmbeddedElementType member needs an entry here, or the standard values
            // list throws.
            get { return new Dictionary<SlabEmbeddedElementType, string>() { { SlabEmbeddedElementType.Contour, Resources.SlabEmbeddedElementType_Contour }, { SlabEmbeddedElementType.Object, Resources.SlabEmbeddedElementType_Object } }; }
        }
    }
}
