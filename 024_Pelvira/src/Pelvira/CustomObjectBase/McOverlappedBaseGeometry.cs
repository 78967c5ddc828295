using System.Collections.Generic;
using Pelvira.Geometry;

namespace Pelvira.CustomObjectBase
{
    public partial class McOverlappedBase
    {
        /// <summary>
        /// The geometry of the object before the objects over it cut it: the console host's
        /// overlaps cut nothing, so it is the geometry that the object draws.
        /// </summary>
        public List<EntityGeometry> BeforeCutGeometry
        {
            get { return GeometryCache; }
        }
    }
}
