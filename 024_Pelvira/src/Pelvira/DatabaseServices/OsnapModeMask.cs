/*
 * Bit flags for object snap modes; every member but None is one bit, so modes combine with | and
 * are tested with &. For example, Endpoint|Center is 0x0005.
 */
using System;

namespace Pelvira.DatabaseServices
{
    /// <summary>
    /// Маска режимов объектной привязки
    /// </summary>
    [Flags]
    public enum OsnapModeMask
    {
        None = 0x0000,
        Endpoint = 0x0001,
        Midpoint = 0x0002,
        Center = 0x0004,
        Node = 0x0008,
        Quadrant = 0x0010,
        Intersection = 0x0020,
        Insertion = 0x0040,
        Perpendicular = 0x0080,
        Tangent = 0x0100,
        Nearest = 0x0200,
        Quick = 0x0400,
        Apparent_intersection = 0x0800,
        Extension = 0x1000,
        Parallel = 0x2000,
        Off = 0x4000
    }
}
