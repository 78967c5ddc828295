using System;
using System.Drawing;

namespace Pelvira.Constants
{
	/// <summary>
	/// Specifies the color mode for drawing an object.
	/// </summary>
	public static class Colors
	{
		/// <summary>
		/// Each mode below is a reserved 32-bit value whose high byte marks the mode and whose low
		/// bytes are zero; the native helper turns it into a Color.
		/// </summary>
		internal static Color convert(UInt32 clr)
		{
			return cs.hexToRgb(clr);
		}
		//  Specifies the color mode for drawing an object. Specifies the current line type color.
		public static Color ByLineType = convert(0xFF000000);
		//  Specifies the color mode for drawing an object by layer.
		public static Color ByLayer = convert(0xFE000000);
		//  Specifies the color mode for drawing an object by block.
		public static Color ByBlock = convert(0xFD000000);
		//  Specifies the color mode for drawing an object. Specifies the XDataColor.
		public static Color ByObject = convert(0xFC000000);
		//  Specifies the color mode for drawing an object. Specifies the current default truecolor.
		public static Color ByDefault = convert(0xFA000000);
	}
}
