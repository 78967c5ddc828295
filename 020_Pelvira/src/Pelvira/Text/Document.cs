/*
 * Holds a document as a list of lines and works out its bounds from the segments inside those
 * lines. MinCorner and MaxCorner scan every segment on every read, and the document width is
 * computed from the lines in the same way. Only the height is stored directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvira.Text
{
	using Pelvira.Text.RTF;


	public class Document
	{
		public Document()
		{
			// The Size object reads this list through its parent reference, so it must exist
			// before the size is created.
			this.lines = new List<Line>();

			// The size keeps a reference back to this document, so its Width always reflects the
			// current lines.
			this.size = new _Size(this);
		}

		public Renlelia.Types.Generics.Point<double> MinCorner
		{
			get
			{
				// With no segments, both loops are skipped and the corner stays at double.MaxValue
				// on both axes.
				double minX = double.MaxValue;
				double minY = double.MaxValue;
				for (int i = 0; i < lines.Count; i++)
				for (int j = 0; j < lines[i].Segments.Count; j++)
				{
					minX = Math.Min(minX, lines[i].Segments[j].Point.X);
					minY = Math.Min(minY, lines[i].Segments[j].Point.Y);
				}
				return new Renlelia.Types.Generics.Point<double>(minX, minY);
			}
		}

		public Renlelia.Types.Generics.Point<double> MaxCorner
		{
			get
			{
				double maxX = double.MinValue;
				double maxY = double.MinValue;
				for (int i = 0; i < lines.Count; i++)
					for (int j = 0; j < lines[i].Segments.Count; j++)
					{
						// The far corner uses each segment's right and bottom edges. A segment at
						// X=10 with width 4 gives 14.
						maxX = Math.Max(maxX, lines[i].Segments[j].Point.X + lines[i].Segments[j].Size.Width);
						maxY = Math.Max(maxY, lines[i].Segments[j].Point.Y + lines[i].Segments[j].Size.Height);
					}
				return new Renlelia.Types.Generics.Point<double>(maxX, maxY);
			}
		}

		/// <summary>
		/// Document lines
		/// Use lines to do LayoutInfo
		/// </summary>
		private List<Line> lines;
		/// <summary>
		/// Document lines
		/// Use lines to do LayoutInfo
		/// </summary>
		public List<Line> Lines { get { return lines; } }

		/// <summary>
		/// Document size in user units
		/// </summary>
		private Renlelia.Types.Generics.Size<double> size;

		/// <summary>
		/// Document size in user units
		/// </summary>
		public Renlelia.Types.Generics.Size<double> Size { get { return size; } }

		/// <summary>
		/// A size whose width is derived from the lines and whose height is stored in the base as
		/// usual.
		/// </summary>
		private class _Size : Renlelia.Types.Generics.Size<double>
		{
			private Document parent;
			public override double Height
			{
				get
				{
					return base.Height;
				}
				set
				{
					base.Height = value;
				}
			}

			public override double Width
			{
				get
				{
					double result = 0.0;
					for (int i = 0; i < parent.lines.Count; i++)
						result = Math.Max(parent.lines[i].Size.Width, result);
					return result;
				}
				set
				{
					// Width can only be derived, so assigning it is refused.
					throw new FieldAccessException("Can not directly set document width");
				}
			}

			public _Size(Document parent)
				: base()
			{
				this.parent = parent;
			}

			public override string ToString()
			{
				// The computed values are written through the base setters, which bypasses the
				// throwing override, before the base formats them.
				base.Height = Height;
				base.Width = Width;
				return base.ToString();
			}
		}
	}
}
