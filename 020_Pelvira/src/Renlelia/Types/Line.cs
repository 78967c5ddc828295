/*
 * Groups segments into a line and reports the line's size from them through a nested read-only
 * Size object, recomputed on each read.
 */
namespace Renlelia.Types {
    using Renlelia.Types.Generics;
    using Renlelia.Types.LineSegments;
    using System;
    using System.Collections.Generic;

    public sealed class Line {
        //Fields
        private Size<double> size;
        private List<Segment> segments;

        //Properties
        public Size<double> Size {
            get {
                return this.size;
            }
        }

        public List<Segment> Segments {
            get {
                return this.segments;
            }
        }

        public Line() {
            this.segments = new List<Segment>();
            this.size = new _Size(this);
        }

        //Private classes
        //Private class normalizing text document rows' size
        private class _Size : Size<double> {
            private Line parent;

            public override double Height {
                get {
                    // Height is that of the tallest segment; a line without segments is 0 high.
                    double height = 0.0;
                    for (int i = 0; i < this.parent.segments.Count; i++) {
                        height = Math.Max(height, this.parent.segments[i].Size.Height);
                    }
                    return height;
                }
                set {
                    throw new System.FieldAccessException("Can not directly set line height");
                }
            }

            public override double Width {
                get {
                    // The early return keeps an empty line at 0 instead of the extreme result the
                    // MaxValue and MinValue seeds below would give.
                    if (this.parent.segments.Count == 0)
                        return 0;
                    // Width runs from the leftmost segment start to the rightmost segment end:
                    // segments at X 10 width 20 and X 50 width 5 give 55 minus 10, so 45.
                    double xMin = double.MaxValue, xMax = double.MinValue;
                    for (int i = 0; i < this.parent.segments.Count; i++) {
                        xMax = Math.Max(xMax, this.parent.segments[i].Point.X + this.parent.segments[i].Size.Width);
                        xMin = Math.Min(xMin, this.parent.segments[i].Point.X);
                    }
                    return Math.Abs(xMax - xMin);
                }
                set {
                    throw new System.FieldAccessException("Can not directly set line width");
                }
            }

            public _Size(Line parent) {
                this.parent = parent;
            }

            /// <summary>
            /// Copies the computed height and width into the base storage before the base ToString
            /// formats them.
            /// </summary>
            public override string ToString() {
                base.Height = this.Height;
                base.Width = this.Width;
                return base.ToString();
            }
        }

    }
}
