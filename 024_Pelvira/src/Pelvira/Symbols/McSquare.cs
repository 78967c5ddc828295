using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Symbols
{
    /// <summary>
    /// An area bounded by contours (each an outer loop with its holes), as a room is; its area is
    /// that of its contours.
    /// </summary>
    public class McSquare : McCdEntity
    {
        internal unsafe McSquare(IMcCdEntity* p)
            : base(p)
        {
        }

        /// <summary>The contours of the area, held by the native object.</summary>
        public List<LocationLoops> Loops
        {
            get
            {
                List<LocationLoops> loops = NativeGet<List<LocationLoops>>("Loops", null);
                if (loops == null)
                {
                    loops = new List<LocationLoops>();
                    NativeSet("Loops", loops);
                }
                return loops;
            }
        }

        /// <summary>The area of the contours, their holes taken off.</summary>
        public double Area
        {
            get { return Loops.Sum(loop => loop.GetArea()); }
        }
    }
}
