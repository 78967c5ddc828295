/*
 * Numbers segment kinds 0 to 5: four curve types, then sgCoincident and sgEmpty.
 */
using Pelvira.Geometry;



namespace Pelvira
{
    namespace Geometry
    {
        public enum SegPlType
        {
            sgLine       = 0,
            sgArc        = 1,
            sgEllipse    = 2,
            sgNurb       = 3,
            sgCoincident = 4,
            sgEmpty      = 5
        };
    }
}
