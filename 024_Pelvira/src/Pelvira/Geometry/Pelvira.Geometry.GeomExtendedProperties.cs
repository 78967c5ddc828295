/*
 * Names extended geometry properties by explicit int codes. The codes have gaps, so casting an
 * arbitrary integer can give a value with no name.
 */
namespace Pelvira.Geometry {
    public enum GeomExtendedProperties : int {
        GeomExPropHighlightMode = 269,
        GeomExProp_SubEntID = 1292,
        GeomExPropRepShapeOffset = 523,
        GeomExPropBurnThrough = 266,
        GeomExPropLinetype = 777,
        GeomExPropConstSize = 264,
        GeomExPropPolylineSegment = 263,
        GeomExPropSystemLinetype = 262,
        GeomExPropSystemLineWeight = 261,
        GeomExPropSystemColor = 260,
        GeomExPropVisibility = 259,
        GeomExPropLinetypeScale = 514,
        GeomExPropLayer = 769,
        GeomExPropGSMarker = 256,
        /// <summary>
        /// The only negative code, used for an undefined property.
        /// </summary>
        GeomExPropUndefined = -1,
    }
}
