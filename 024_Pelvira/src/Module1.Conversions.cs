/*
 * Converts between packed colour numbers, with red in the low byte, green next and blue above, and
 * System.Drawing colours, keeping five special numbers as black with a distinct alpha both ways.
 */
using System.Drawing;

/// <summary>
/// Conversions of the engine's values: packed colour numbers and System.Drawing.Color, native
/// strings.
/// </summary>
internal partial class Module1
{
	internal static Color ConvertUIntToColor(uint clr)
	{
		if (clr != 4194304000u)
		{
			if (clr != 4227858432u)
			{
				if (clr != 4244635648u)
				{
					if (clr != 4261412864u)
					{
						if (clr == 4278190080u)
						{
							return Color.FromArgb(255, 0, 0, 0);
						}
						// Example: 65535 gives red 255, green 255, blue 0, at full alpha.
						return Color.FromArgb((byte)clr, (byte)((ushort)clr >>> 8), (byte)(clr >> 16));
					}
					return Color.FromArgb(254, 0, 0, 0);
				}
				return Color.FromArgb(253, 0, 0, 0);
			}
			return Color.FromArgb(252, 0, 0, 0);
		}
		return Color.FromArgb(250, 0, 0, 0);
	}

	internal static uint ConvertColorToUInt(Color color)
	{
		int alpha;
		uint result;
		uint green = (uint)color.G << 8;
		uint greenBlue = (uint)color.B << 16 | green;
		result = color.R | greenBlue;
		// Only black can map back to one of the five special numbers; black with any other alpha
		// gives 0.
		if (result == 0)
		{
			alpha = color.A << 24;
			switch (alpha)
			{
			case -100663296:
			case -67108864:
			case -50331648:
			case -33554432:
			case -16777216:
				return (uint)alpha;
			}
		}
		return result;
	}

	internal unsafe static string PtrToString(char* lpcszText)
	{
		return new string(lpcszText);
	}
}
