/*
 * Object overlay settings: overlay options, Z level and Z order as doubles, and three read-only
 * contour lists, where Contours describes the area the object covers.
 */
using Pelvira.Constants.ObjectOverlays;

namespace Pelvira.DatabaseServices
{
    public interface IMcOverlay
    {
        OverlayOptionsEnum OverlayOptions { get; set; }
        double ZLevel { get; set; }
        double ZOrder { get; set; }

        /// <summary>
        /// Набор контуров, задающих область, описанную объектом
        /// </summary>
        OverlayContoursList Contours { get; }
        OverlayContoursList SelfContours { get; }
        OverlayContoursList SelfOutsideContours { get; }
    }
}
