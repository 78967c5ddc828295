using System.Collections.Generic;
using Pelvira.DataServices;
using Pelvira.Geometry;

namespace Renlelia.PlacingService.Joints
{
    // The points of the host's area that the annotation is placed at.
    public partial class AreaAnnotationPlace
    {
        /// <summary>The centre of the host's area (of the box of its contours): the annotation's text stands there.</summary>
        private Point3d GetHostCenterPoint()
        {
            BoundBlock box = null;
            foreach (Polyline3d contour in HostArea)
                box = box == null ? contour.OrthoBoundBlock() : box.MergeWith(contour.OrthoBoundBlock());
            return box == null ? m_host.BoundingBox.Center : box.Center;
        }

        /// <summary>The point of the host's first contour nearest to the centre: the annotation's leader starts there.</summary>
        private Point3d GetHostMarkSnapPoint()
        {
            Point3d center = GetHostCenterPoint();
            List<Polyline3d> area = HostArea;
            return area.Count == 0 ? center : area[0].GetClosestPointTo(center).Pnt3d;
        }

        private List<Polyline3d> HostArea
        {
            get { return ((IAreaObject)m_host.Entity).GetArea() ?? new List<Polyline3d>(); }
        }
    }
}
