using System.Collections.Generic;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
    /// <summary>Type Converter for localized input in PropertyGrids of SlabElementEmbeddingType of Embedded Element.</summary>
    internal class SlabElementEmbeddingTypeConverter : LocalizeableEnumTypeConverter<SlabElementEmbeddingType>
    {
        /// <summary>Enum and corresponding Localized Name.</summary>
        protected override Dictionary<SlabElementEmbeddingType, string> LocalizedNames
        {
            // The names shown here are what the user picks from, and each one converts back
            // through ConvertToEnum.
            get { return new Dictionary<SlabElementEmbeddingType, string>() { { SlabElementEmbeddingType.Concave, Resources.SlabElementEmbeddingType_Concave }, { SlabElementEmbeddingType.Convex, Resources.SlabElementEmbeddingType_Convex }, { SlabElementEmbeddingType.Opening, Resources.SlabElementEmbeddingType_Opening } }; }
        }
    }
}
