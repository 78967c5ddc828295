/*
 * Lists the kinds of value a measure parameter can hold, each with a fixed numeric code; Undefined
 * is zero.
 */
using System;

namespace Pelvira.NativeLineTypes
{
	public enum MeasureParameterTypes
	{
		TextStyle = 10,
		LineWeight = 8,
		Undefined = 0,
		Color = 7,
		Integer = 6,
		Angular = 1,
		String = 9,
		Enum = 5,
		TextVertAlign = 12,
		TextHorzAlign = 11,
		Bool = 4,
		Linear_Measure = 3,
		Linear_Design = 2
	}
}
