/*
 * Declares table layout codes: border sides as bits, cell format and precision, horizontal and
 * vertical fitting, insertion and paging modes, and section kinds.
 */
using System;

namespace Pelvira.Symbols.Tables
{
	[Flags]
	public enum BorderTypesEnum
	{
		None = 0,
		/// <summary>
		/// All sets 0xFF, which is all eight low bits, while the four sides use only 0xF, so a
		/// value built from the four sides does not equal All.
		/// </summary>
		All = 0xFF,
		/// <summary>
		/// Each But value is 0xF minus one side; for example ButBottom = 0xF - 0x8 = 0x7, which is
		/// Left | Top | Right.
		/// </summary>
		ButBottom = 0x7,
		ButRight = 0xB,
		ButTop = 0xD,
		ButLeft = 0xE,
		BottomRight = 0xC,
		BottomLeft = 0x9,
		TopRight = 0x6,
		TopLeft = 0x3,
		Bottom = 0x8,
		Right = 0x4,
		Top = 0x2,
		Left = 0x1,
		Vertical = 0x5,
		Horizontal = 0xA
	}
}
namespace Pelvira.Symbols.Tables
{
	public enum CellFormatEnum
	{
		Number_Scientific = 0x3,
		String = 0x2,
		Auto = 0,
		Number = 0x1
	}
}
namespace Pelvira.Symbols.Tables
{
	public enum CellPrecisionEnum
	{
		Precision9 = 0x9,
		Precision8 = 0x8,
		Precision7 = 0x7,
		Precision6 = 0x6,
		Precision5 = 0x5,
		Precision4 = 0x4,
		Precision3 = 0x3,
		Precision2 = 0x2,
		Precision1 = 0x1,
		Integer = 0,
		Auto = -1
	}
}
namespace Pelvira.Symbols.Tables
{
	public enum HorizontalFitsEnum
	{
		Wrap = 0x2,
		Shrink = 0x1,
		None = 0
	}
}
namespace Pelvira.Symbols.Tables
{
	public enum InsertionModeEnum
	{
		Over = 0x2,
		CellByCell = 0x1,
		InSingleCell = 0
	}
}
namespace Pelvira.Symbols.Tables
{
	public enum PageModeEnum
	{
		Direct = 0x3,
		ByHeight = 0x2,
		ByRowCount = 0x1,
		Single = 0
	}
}
namespace Pelvira.Symbols.Tables
{
	public enum SectionTypeEnum
	{
		/// <summary>
		/// Section codes step by 0x10000 and so sit above the low 16 bits. Header is 0, and None
		/// takes 0x40000, between the header codes and the report codes.
		/// </summary>
		FooterLast = 0xB0000,
		FooterMiddle = 0xA0000,
		FooterFirst = 0x90000,
		Footer = 0x80000,
		ReportFooter = 0x70000,
		ReportSource = 0x60000,
		ReportHeader = 0x50000,
		HeaderLast = 0x30000,
		HeaderMiddle = 0x20000,
		HeaderFirst = 0x10000,
		None = 0x40000,
		Header = 0,
		ReportData = 0xC0000
	}
}
namespace Pelvira.Symbols.Tables
{
	public enum VerticalFitsEnum
	{
		AddRows = 0x3,
		Shrink = 0x1,
		None = 0,
		Expand = 0x2
	}
}
