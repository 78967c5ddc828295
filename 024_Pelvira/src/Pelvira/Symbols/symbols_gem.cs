/*
 * Declares codes for symbol layout: axis kinds, grid kinds and grid anchor points, chunk naming,
 * marker positions, directions, measure schemes, list numeration, placement and text kinds. It
 * also declares two plain string structs for letters and their legends or indexes.
 */
using System;

namespace Pelvira.Symbols
{
	public enum Absolute_markers_position
	{
		Absolute_markers_position_hidden = 0x7,
		Absolute_markers_position_left_and_right = 0x6,
		Absolute_markers_position_top_and_bottom = 0x5,
		Absolute_markers_position_bottom = 0x4,
		Absolute_markers_position_top = 0x3,
		Absolute_markers_position_right = 0x2,
		Absolute_markers_position_left = 0x1,
		Absolute_markers_position_mixed = 0
	}
}
namespace Pelvira.Symbols
{
	public enum ArabicNumerationType
	{
		Simple = 0x1,
		WithPoint = 0
	}
}
namespace Pelvira.Symbols
{
	/// <summary>
	/// Three pairs of names reuse 0 and 1 (Radial, X and First are 0; Angular, Y and Last are 1),
	/// so the number alone does not tell which pair was meant.
	/// </summary>
	public enum AxisGridKind
	{
		AxisGridKind_Angular = 0x1,
		AxisGridKind_Radial = 0,
		AxisGridKind_Y = 0x1,
		AxisGridKind_X = 0,
		AxisGridKind_Last = 0x1,
		AxisGridKind_First = 0
	}
}
namespace Pelvira.Symbols
{
	public enum AxisGridType
	{
		AxisGridType_Polar = 0x2,
		AxisGridType_Rectangular = 0x1,
		AxisGridType_Unknown = 0
	}
}
namespace Pelvira.Symbols
{
	public enum Axis_type
	{
		Axis_type_circ = 0x3,
		Axis_type_arc = 0x2,
		Axis_type_linear = 0x1,
		Axis_type_unknown = 0
	}
}
namespace Pelvira.Symbols
{
	public enum Chunk_naming_mode
	{
		Chunk_naming_mode_dec = 0x2,
		Chunk_naming_mode_inc = 0x1,
		Chunk_naming_mode_manual = 0
	}
}
namespace Pelvira.Symbols
{
	public enum Chunk_naming_type
	{
		Chunk_naming_type_any = 0x4,
		Chunk_naming_type_digits_or_letters = 0x3,
		Chunk_naming_type_letters = 0x2,
		Chunk_naming_type_digits = 0x1,
		Chunk_naming_type_unknown = 0
	}
}
namespace Pelvira.Symbols
{
	public enum DirectionTypes
	{
		Point = 0x7,
		Custom = 0x6,
		Circular = 0x5,
		Radial = 0x4,
		Crossing = 0x3,
		Perpendicular = 0x2,
		Null = 0,
		Parallel = 0x1
	}
}
namespace Pelvira.Symbols
{
	/// <summary>
	/// Because this is a struct of strings, a default value holds null in Name, Ent and Legend
	/// rather than empty strings.
	/// </summary>
	public struct ExistingLetters
	{
		public string Name;

		public string Ent;

		public string Legend;
	}
}
namespace Pelvira.Symbols
{
	public enum GridPointPolar
	{
		PolarGridPoint_End = 0x2,
		PolarGridPoint_Begin = 0x1,
		PolarGridPoint_Center = 0
	}
}
namespace Pelvira.Symbols
{
	/// <summary>
	/// Codes 1 to 4 name corners by their coordinate extremes and codes 5 to 8 name them as top,
	/// bottom, left and right; Base is 0.
	/// </summary>
	public enum GridPointRect
	{
		GridPointRect_BottomRight = 0x8,
		GridPointRect_BottomLeft = 0x7,
		GridPointRect_TopRight = 0x6,
		GridPointRect_TopLeft = 0x5,
		GridPointRect_MaxX_MinY = 0x4,
		GridPointRect_MaxX_MaxY = 0x3,
		GridPointRect_MinX_MaxY = 0x2,
		GridPointRect_MinX_MinY = 0x1,
		GridPointRect_Base = 0
	}
}
namespace Pelvira.Symbols
{
	/// <summary>
	/// Each code is a single bit from 0x1 to 0x100, so codes can be OR-ed, for example
	/// MeasureDistance | MeasureAngle = 0x6, even though the type carries no Flags attribute.
	/// </summary>
	public enum MeasureShemaEnum
	{
		MeasureAreaCpx = 0x100,
		MeasureNotes = 0x80,
		MeasureCalc = 0x40,
		MeasureText = 0x20,
		MeasureArea = 0x10,
		MeasurePerimeter = 0x8,
		MeasureAngle = 0x4,
		MeasureDistance = 0x2,
		MeasureProperty = 0x1,
		MeasureEmpty = 0
	}
}
namespace Pelvira.Symbols
{
	public enum NumerationType
	{
		None = 0x3,
		HyphenBullet = 0x2,
		Bullet = 0x1,
		Arabic = 0
	}
}
namespace Pelvira.Symbols
{
	public enum Placement
	{
		Auto = 0,
		User = 0x3,
		ByRect = 0x4,
		SemiAutomatic = 0x2,
		Manual = 0x1
	}
}
namespace Pelvira.Symbols
{
	/// <summary>
	/// Mixed is 0, so an unset position reads as mixed; hidden is 4, between both and circular.
	/// </summary>
	public enum Relative_markers_position
	{
		Relative_markers_position_circullar = 0x5,
		Relative_markers_position_hidden = 0x4,
		Relative_markers_position_both = 0x3,
		Relative_markers_position_backward = 0x2,
		Relative_markers_position_forward = 0x1,
		Relative_markers_position_mixed = 0
	}
}
namespace Pelvira.Symbols
{
	public enum TType
	{
		TD = 0x3,
		TT = 0x2,
		TehDescr = 0x1,
		TehReq = 0
	}
}
namespace Pelvira.Symbols
{
	/// <summary>
	/// Letter and Index are both strings and are null in a default value.
	/// </summary>
	public struct WordAndIndex
	{
		public string Letter;

		public string Index;
	}
}
