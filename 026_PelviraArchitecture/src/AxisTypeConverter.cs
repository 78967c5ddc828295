/*
 * Supplies the localized display name for each SlabAxisAlignment value, which the shared enum
 * converter uses both to show the value and to parse it back.
 */
namespace Pelvira.Architecture
{
	using System.Collections.Generic;
	using Pelvira.Architecture.Tools;
	using Pelvira.Architecture.Properties;

	internal class AxisTypeConverter
		: LocalizeableEnumTypeConverter<SlabAxisAlignment>
	{
		protected
		override
		Dictionary<SlabAxisAlignment, string>
		LocalizedNames
		{
			get
			{
				// A fresh table is built on every read.
				return new Dictionary<SlabAxisAlignment, string>()
				{
					{ SlabAxisAlignment.Top		, Resources.SlabAxisAlignment_Top		},
					{ SlabAxisAlignment.Center	, Resources.SlabAxisAlignment_Center	},
					{ SlabAxisAlignment.Bottom	, Resources.SlabAxisAlignment_Bottom	},
					{ SlabAxisAlignment.Custom	, Resources.SlabAxisAlignment_Custom	},
				};
			}
		}
	}
}
