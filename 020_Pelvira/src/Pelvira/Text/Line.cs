/*
 * Groups segments into one line and derives the line size from them on every read. Assigning
 * height or width throws. ToString stores the computed values in the base before formatting.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvira.Text
{
	public sealed class Line
	{
		public Line()
		{
			this.segments = new List<Segment>();
			this.size = new _Size(this);
		}

		private Renlelia.Types.Generics.Size<double> size;
		public Renlelia.Types.Generics.Size<double> Size { get { return size; } }
		private List<Segment> segments;
		public List<Segment> Segments { get { return segments; } }
		class _Size : Renlelia.Types.Generics.Size<double>
		{
			Line parent;
			public override double Height
			{
				get
				{
					double max = 0;
					// The tallest segment sets the height. With no segments it is 0.
					for (int i = 0; i < parent.segments.Count; i++) max = Math.Max(max, parent.segments[i].Size.Height);
					return max;
				}
				set
				{
					throw new FieldAccessException("Can not directly set line height");
				}
			}
			public override double Width
			{
				get
				{
					// An empty line returns here, because otherwise the span would be computed
					// from MinValue and MaxValue.
					if (parent.segments.Count == 0) return 0;
					double min = double.MaxValue;
					double max = double.MinValue;
					for (int i = 0; i < parent.segments.Count; i++)
					{
						max = Math.Max(max, parent.segments[i].Point.X + parent.segments[i].Size.Width);
						min = Math.Min(min, parent.segments[i].Point.X);
					}
					// This is the span from the leftmost start to the furthest right edge.
					// Segments at X=2 with width 3 and at X=10 with width 4 give 14-2=12.
					return Math.Abs(max - min);
				}
				set
				{
					throw new FieldAccessException("Can not directly set line width");
				}
			}
			public _Size(Line parent)
			{
				this.parent = parent;
			}
			public override string ToString()
			{
				base.Height = Height;
				base.Width = Width;
				return base.ToString();
			}
		}
	}
}
