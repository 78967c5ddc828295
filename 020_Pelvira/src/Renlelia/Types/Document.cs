/*
 * Models a document as a list of lines whose bounds are computed on demand from the positions and
 * sizes of their segments. MinCorner and MaxCorner scan every segment of every line, and Size
 * returns a nested object whose Width is the largest line width, while its Height is stored as an
 * ordinary value.
 */
namespace Renlelia.Types {
    using Renlelia.Types.Generics;
    using System;
    using System.Collections.Generic;

    public class Document {
        //Fields
        private List<Line> lines;
        private Size<double> size;

        //Property
        public Point<double> MinCorner {
            get {
                // Starting at double.MaxValue means a document without segments returns (MaxValue,
                // MaxValue).
                double xMin = double.MaxValue, yMin = double.MaxValue;
                for (int lineIndex = 0; lineIndex < this.lines.Count; lineIndex++) {
                    for (int segmentIndex = 0; segmentIndex < this.lines[lineIndex].Segments.Count; segmentIndex++) {
                        xMin = Math.Min(xMin, this.lines[lineIndex].Segments[segmentIndex].Point.X);
                        yMin = Math.Min(yMin, this.lines[lineIndex].Segments[segmentIndex].Point.Y);
                    }
                }
                return new Point<double>(xMin, yMin);
            }
        }

        public Point<double> MaxCorner {
            get {
                // Each segment contributes its far corner, position plus size: a segment at (10,
                // 5) sized 20 by 8 gives (30, 13). Without segments the result is (MinValue,
                // MinValue).
                double xMax = double.MinValue, yMax = double.MinValue;
                for (int lineIndex = 0; lineIndex < this.lines.Count; lineIndex++) {
                    for (int segmentIndex = 0; segmentIndex < this.lines[lineIndex].Segments.Count; segmentIndex++) {
                        xMax = Math.Max(xMax, this.lines[lineIndex].Segments[segmentIndex].Point.X + this.lines[lineIndex].Segments[segmentIndex].Size.Width);
                        yMax = Math.Max(yMax, this.lines[lineIndex].Segments[segmentIndex].Point.Y + this.lines[lineIndex].Segments[segmentIndex].Size.Height);
                    }
                }
                return new Point<double>(xMax, yMax);
            }
        }

        public List<Line> Lines {
            get {
                return this.lines;
            }
        }

        public Size<double> Size {
            get {
                return this.size;
            }
        }

        public Document() {
            this.lines = new List<Line>();
            this.size = new _Size(this);
        }

        //Private classes definition
        //Private size accessor
        private class _Size : Size<double> {
            private Document parent;

            public override double Height {
                get {
                    return base.Height;
                }
                set {
                    base.Height = value;
                }
            }

            public override double Width {
                get {
                    double width = 0;
                    for (int i = 0; i < this.parent.lines.Count; i++) {
                        width = Math.Max(this.parent.lines[i].Size.Width, width);
                    }
                    return width;
                }
                set {
                    throw new FieldAccessException("Can not directly set document width");
                }
            }

            public _Size(Document parent) {
                this.parent = parent;
            }

            public override string ToString() {
                // Computed values are written into the base storage first so the base ToString
                // formats them.
                base.Height = this.Height;
                base.Width = this.Width;
                return base.ToString();
            }
        }
    }
}
