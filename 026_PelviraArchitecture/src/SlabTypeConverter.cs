/*
 * Provides the localized names of the three SlabType values, so a slab type is shown, listed and
 * parsed by these resource strings.
 */
using System.Collections.Generic;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture
{
	internal class SlabTypeConverter
		: LocalizeableEnumTypeConverter<SlabType>
	{
		protected
		override
		Dictionary<SlabType, string>
		LocalizedNames
		{
			get
			{
				return new Dictionary<SlabType, string>()
				{
					{ SlabType.Floor	, Resources.SlabType_Floor		},
					{ SlabType.Roof		, Resources.SlabType_Roof		},
					{ SlabType.BaseSlab	, Resources.SlabType_BaseSlab	},
				};
			}
		}
	}
}
