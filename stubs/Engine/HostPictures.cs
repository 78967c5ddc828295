// Stand-in for the host's pictures of objects and its palette of indexed colours behind
// McNativeGate: the host rendered an object into an image (its picture and its 3D images); the
// console host renders nothing, so an object's image is an empty one. The palette gives the
// indexed colours in the usual scheme: 1 to 7 the basic colours, 8 and 9 greys, 10 to 249 the
// hues every 15 degrees (ten shades each: five brightnesses, full and half saturation), 250 to 255
// greys from dark to light. Compiled into the core.
using System;
using System.Drawing;
using Pelvira.Graphics;

namespace Pelvira.AplicationServices
{
	public static partial class McNativeGate
	{
		/// <summary>The image of an object as the host draws it, or null when there is no such object (the console host draws nothing: the image is empty).</summary>
		public static McCxImage GetImageForObject(McObjectId id, bool bWithChildren)
		{
			return id.GetObject() == null ? null : new McCxImage();
		}

		/// <summary>The colour of an index of the host's palette (0 to 255).</summary>
		public static Color GetRgbByAcadColorIndex(int index)
		{
			Color[] basic = { Color.Black, Color.Red, Color.Yellow, Color.Lime, Color.Cyan, Color.Blue, Color.Magenta, Color.White, Color.FromArgb(128, 128, 128), Color.FromArgb(192, 192, 192) };
			if (index < 0 || index > 255)
				return Color.Black;
			if (index < basic.Length)
				return basic[index];
			if (index >= 250)
			{
				int grey = 51 + (index - 250) * 41;
				return Color.FromArgb(grey, grey, grey);
			}
			double hue = (index / 10 - 1) * 15.0;
			double[] brightness = { 1.0, 0.8, 0.6, 0.5, 0.3 };
			double value = brightness[(index % 10) / 2];
			double saturation = index % 2 == 0 ? 1.0 : 0.5;
			return FromHsv(hue, saturation, value);
		}

		private static Color FromHsv(double hue, double saturation, double value)
		{
			double c = value * saturation, x = c * (1 - Math.Abs(hue / 60.0 % 2 - 1)), m = value - c;
			double r, g, b;
			if (hue < 60) { r = c; g = x; b = 0; }
			else if (hue < 120) { r = x; g = c; b = 0; }
			else if (hue < 180) { r = 0; g = c; b = x; }
			else if (hue < 240) { r = 0; g = x; b = c; }
			else if (hue < 300) { r = x; g = 0; b = c; }
			else { r = c; g = 0; b = x; }
			return Color.FromArgb((int)Math.Round((r + m) * 255), (int)Math.Round((g + m) * 255), (int)Math.Round((b + m) * 255));
		}
	}
}
