/*
 * Every member except MPropAll is a distinct power of two.
 */
namespace Pelvira.Geometry {
    public enum MatchPropEnum : int {
        /// <summary>
        /// Equals 65535 minus MPropObject and MPropValues, and also leaves out MPropObjectType and
        /// MPropDirection.
        /// </summary>
        MPropAll = 65151,
        MPropDirection = 131072,
        MPropObjectType = 65536,
        MPropVisibility = 512,
        MPropValues = 256,
        MPropObject = 128,
        MPropGsMarker = 64,
        MPropTextStyle = 32,
        MPropLinetypeScale = 16,
        MPropLayer = 8,
        MPropLinetype = 4,
        MPropLineweight = 2,
        MPropColor = 1,
    }
}
