/*
 * Maps each SlabEdgeType value to its localized name; the entry order here does not affect the
 * drop-down, which follows the enum's own order.
 */
using System.Collections.Generic;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture
{
	internal class SlabEdgeTypeConverter
		: LocalizeableEnumTypeConverter<SlabEdgeType>
	{
		protected
		override
		Dictionary<SlabEdgeType, string>
		LocalizedNames
		{
			get
			{
				return new Dictionary<SlabEdgeType, string>()
				{
					{ SlabEdgeType.Custom			, Resources.SlabEdgeType_Custom			},
					{ SlabEdgeType.Perpendicular	, Resources.SlabEdgeType_Perpendicular	},
					{ SlabEdgeType.Vertical			, Resources.SlabEdgeType_Vertical		},
				};
			}
		}
	}
}
