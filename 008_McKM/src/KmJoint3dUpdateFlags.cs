/*
 * Bit flags for joint updates that combine bitwise, e.g. Position | Parameters is 5.
 */
using Pelvira;
using System;

namespace McKM
{
    [Flags]
    public enum KmJoint3dUpdateFlags
    {
        None = 0,
        Position = 1,
        Tree = 2,
        Parameters = 4
    }
}
