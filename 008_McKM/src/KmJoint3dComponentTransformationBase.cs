/*
 * Bases a joint component transformation can use. With no explicit values, ParentBasePoint is 0
 * and each later member counts up by one, so ProfileEdgePoint2 is 8, and reordering members
 * changes their numbers.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Symbols;

namespace McKM
{
    public enum KmJoint3dComponentTransformationBase
    {
        ParentBasePoint,
        ProfileClosestEnd,
        ProfileClosestEdge,
        ProfileFarestEnd,
        ProfileFarestEdge,
        ProfileEndPoint1,
        ProfileEdgePoint1,
        ProfileEndPoint2,
        ProfileEdgePoint2
    }
}
