/*
 * Declares the four slab axis alignments, displayed and parsed through AxisTypeConverter's
 * localized names.
 */
namespace Pelvira.Architecture
{
	using System.ComponentModel;
	using Pelvira.Architecture.Tools;
	using Pelvira.Architecture.Properties;

	[TypeConverter(typeof(AxisTypeConverter))]
	public enum SlabAxisAlignment
	{
		Top, // 0

		Center, // 1

		Bottom, // 2

		Custom, // 3
	}
}
