/*
 * Gives each SlabCrossSectionRepresentation value its localized name for display and parsing
 * through the shared enum converter.
 */
using System.Collections.Generic;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture
{
	internal class SlabCrossSectionRepresentationConverter
		: LocalizeableEnumTypeConverter<SlabCrossSectionRepresentation>
	{
		protected
		override
		Dictionary<SlabCrossSectionRepresentation, string>
		LocalizedNames
		{
			get
			{
				// Both enum members need an entry here; a member left out would throw when shown
				// or listed.
				return new Dictionary<SlabCrossSectionRepresentation, string>()
				{
					{ SlabCrossSectionRepresentation.Full					, Resources.SlabCrossSectionRepresentation_Full					},
					{ SlabCrossSectionRepresentation.WithoutMaterialLayers	, Resources.SlabCrossSectionRepresentation_WithoutMaterialLayers	},
				};
			}
		}
	}
}
