/*
 * Lists how two geometric objects can sit relative to each other, with one bit per case from
 * NotDefined at bit 0 up to OverlapOverlap at bit 14, so several cases can be OR-combined into one
 * value.
 */
using System;
using Pelvira.Geometry;

namespace Pelvira.Geometry
{
    /// <summary>
    /// Configuration of Second within relative First
    /// </summary>
    [Flags]
    public enum GeomXConfig
    {
        OverlapOverlap =    0x4000,  // 16384     
        OverlapEnd =        0x2000,  // 8192
        OverlapStart =      0x1000,  // 4096                   
        OverlapRight =      0x800,   // 2048
        RightOverlap =      0x400,   // 1024
        OverlapLeft =       0x200,   // 512
        LeftOverlap =       0x100,   // 256
        PointRight =        0x80,    // 128
        PointLeft =         0x40,    // 64         
        RightRight =        0x20,    // 32
        LeftLeft =          0x10,    // 16
        RightLeft =         0x8,     // 8
        LeftRight =         0x4,     // 4            
        Unknown =           0x2,     // 2
        /// <summary>
        /// No member is zero, so a default or empty combination has no name; NotDefined is 1, not
        /// 0.
        /// </summary>
        NotDefined =        0x1      // 1
    }
}
