/*
 * A segment that adds only a settable drawing color.
 */
using System;
using System.Drawing;

namespace Pelvira.Text
{
	[System.Serializable]
	public sealed class LineSegment : Segment
	{
		private Color color;
		public Color Color { get { return color; } set { color = value; } }
	}
}
