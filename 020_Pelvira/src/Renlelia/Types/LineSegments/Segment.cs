/*
 * Abstract serializable base for line segments, holding a position and a size that subclasses may
 * override through the virtual properties.
 */
namespace Renlelia.Types.LineSegments {
    using Renlelia.Types.Generics;
    using System;

    [Serializable]
    public abstract class Segment {
        //Fields
        private Point<double> point;
        private Size<double> size;

        //Properties
        public virtual Point<double> Point {
            get {
                return this.point;
            }
            set {
                this.point = value;
            }
        }

        public virtual Size<double> Size {
            get {
                return this.size;
            }
            set {
                this.size = value;
            }
        }

        //Constructors
        protected Segment() {
            // Both start as new default instances, so a new segment begins with a non-null point
            // and size.
            this.point = new Point<double>();
            this.size = new Size<double>();
        }      
    }
}
