using System;
using System.Drawing;

namespace Pelvira.Text
{
	[System.Serializable]
	public class TextSegment : Segment
	{
		/// <summary>
		/// Defaults: an empty string rather than null, font size 17, no slant, and ScaleX 0.
		/// </summary>
		public TextSegment()
		{
			// ScaleX is left at 0 here, not 1; code that multiplies by it would collapse the width
			// to 0.
			this.scaleX = 0;
			this.fontSize = 17;
			this._string = "";
			this.oblique = 0;
		}
		/// <summary>
		/// Font size in logical units
		/// </summary>
		private double fontSize;
		/// <summary>
		/// Font size in logical units
		/// </summary>
		public double FontSize
		{
			get { return fontSize; }
			set { fontSize = value; }
		}

		private string _string;
		/// <summary>
		/// A string
		/// </summary>
		public string Text
		{
			get { return _string; }
			set { _string = value; }
		}

		/// <summary>
		/// X Text scale
		/// </summary>
		private double scaleX;
		/// <summary>
		/// X Text scale
		/// </summary>
		public double ScaleX { get { return scaleX; } set { scaleX = value; } }

		/// <summary>
		/// Oblique angle in degrees
		/// </summary>
		private double oblique;
		/// <summary>
		/// Oblique angle in degrees
		/// </summary>
		public double Oblique { get { return oblique; } set { oblique = value; } }

		/// <summary>
		/// Not set in the constructor, so it holds the enum's zero value.
		/// </summary>
		private HorizontalAlignment horizontalAlign;
		/// <summary>
		/// Horizontal alignment
		/// </summary>
		public HorizontalAlignment HorizontalAlign { get { return horizontalAlign; } set { horizontalAlign = value; } }

		/// <summary>
		/// Not set in the constructor, so it holds the enum's zero value.
		/// </summary>
		private VerticalAlignment verticalAlign;
		/// <summary>
		/// Vertical alignment
		/// </summary>
		public VerticalAlignment VerticalAlign { get { return verticalAlign; } set { verticalAlign = value; } }
	}
}
