using System.ComponentModel;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture
{
	/// <summary>
	/// Slab object type.
	/// </summary>
	[TypeConverter(typeof(SlabTypeConverter))]
	public
	enum
	SlabType
	{
		/// <summary>
		/// Ceiling slab.
		/// </summary>
		Floor = 0,

		/// <summary>
		/// Roof slab.
		/// </summary>
		Roof = 1,

		/// <summary>
		/// Base slab.
		/// </summary>
		BaseSlab = 2,
	}
}
