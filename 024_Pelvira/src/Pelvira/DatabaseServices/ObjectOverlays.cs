using System;

namespace Pelvira.Constants.ObjectOverlays
{
  /// <summary>How an object takes part in the overlay of objects (flags; kNone for none).</summary>
  [Flags]
  public enum OverlayModeEnum : long
  {
    kNone = 0,
    ChangesFromParent = 1L << 0,
    ChangesToParent = 1L << 1,
    Direct = 1L << 2,
    Divide = 1L << 3,
    Entities = 1L << 4,
    FollowContours = 1L << 5,
    New = 1L << 6,
    Normal = 1L << 7,
    OM_Facet = 1L << 8,
    OM_USING_DEFS = 1L << 9,
    Off = 1L << 10,
    Outside = 1L << 11,
    Overlapped = 1L << 12,
    OverlayOnly = 1L << 13,
    Overlayed = 1L << 14,
    Overlayed2D = 1L << 15,
    Single = 1L << 16,
    SmartOverlay = 1L << 17,
    Standard = 1L << 18,
    UCS = 1L << 19,
    UnderlyingObjectDisplay = 1L << 20,
    View = 1L << 21,
    kFirstInteresting = 1L << 22,
    kOarExcavated = 1L << 23,
    kUnderlay = 1L << 24,
    /// <summary>Overlaid along the object's contour (008's reinforcement areas).</summary>
    Contour = 1L << 25,
  }

  /// <summary>The options of an overlapped object in the overlay (flags).</summary>
  [Flags]
  public enum OverlayOptionsEnum
  {
    None = 0,
    DrawOverlaid = 1 << 0,
    ExcludeFromOverlap = 1 << 1,
    KeepSelectionForInside = 1 << 2,
    MakeHatchAssociative = 1 << 3,
    OnGroundPlane = 1 << 4,
    OverlayUpdateGeometryOnClone = 1 << 5,
    TransparentBackground = 1 << 6,
  }
}
