/*
 * Bit flags for 3D input; values are powers of two, so AllowEnter | AllowShiftEnter is 3.
 */
using Pelvira.Runtime;
using System;

namespace McKM;

[Flags]
internal enum Input3dOptions
{
    None = 0,
    AllowEnter = 1,
    AllowShiftEnter = 2
}
