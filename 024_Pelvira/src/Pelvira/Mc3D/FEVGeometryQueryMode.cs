/*
 * Packed query flags: the low nibble picks id matching and the next nibble picks caching, so
 * CacheIgnore (0x30) sets both cache bits; ExactGeometry is EnvelopeExact|CacheAuto|IdMatchExact.
 */
using System;

namespace Pelvira.Mc3D
{
  [Flags]
  public enum FEVGeometryQueryMode
  {
    IdMatchExact = 0x00000001,
    IdMatchExactAndModified = 0x00000002,
    IdMatchAnyPossible = IdMatchExactAndModified | IdMatchExact,
    IdMatchMask = 0x0000000F,
    ExactGeometry = 0x00000111,
    AnyPossible = 0x00000013,
    CacheAuto = 0x00000010,
    CacheForce = 0x00000020,
    CacheIgnore = 0x00000030,
    CacheMask = 0x000000F0,
    EnvelopeExact = 0x00000100,
    CacheLock = 0x00000200
  }
}
