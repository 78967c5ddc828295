using System.ComponentModel;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.Properties;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture
{
	/// <summary>
	/// Property of faces of slab end faces.
	/// </summary>
	[TypeConverter(typeof(SlabEdgeTypeConverter))]
	public
	enum
	SlabEdgeType
	{
		/// <summary>
		/// End faces of form - by the prisms.
		/// </summary>
		Perpendicular,

		/// <summary>
		/// The end faces are vertical to horizon.
		/// </summary>
		Vertical,

		/// <summary>
		/// User is set trapezium.
		/// </summary>
		Custom,
	}
}
