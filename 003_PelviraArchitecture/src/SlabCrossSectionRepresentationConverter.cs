using System.Collections.Generic;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
    /// <summary>Type converter for localized input in PropertyGrids of SlabCrossSectionRepresentation property Type.</summary>
    internal class SlabCrossSectionRepresentationConverter : LocalizeableEnumTypeConverter<SlabCrossSectionRepresentation>
    {
        /// <summary>Enum and corresponding Localized Name.</summary>
        protected override Dictionary<SlabCrossSectionRepresentation, string> LocalizedNames
        {
            // A member added to SlabCrossSectionRepresentation must be added here as well, or
            // listing the standard values throws.
            get { return new Dictionary<SlabCrossSectionRepresentation, string>() { { SlabCrossSectionRepresentation.Full, Resources.SlabCrossSectionRepresentation_Full }, { SlabCrossSectionRepresentation.WithoutMaterialLayers, Resources.SlabCrossSectionRepresentation_WithoutMaterialLayers } }; }
        }
    }
}
