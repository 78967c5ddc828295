using Pelvira.CustomObjectBase;
using Pelvira.Geometry;

namespace McKM
{
    public partial class RfBarInstance
    {
        /// <summary>Moves a grip of the bar's base shape (McContourSmartGrip), as the contours of areas and contours move theirs.</summary>
        private void MoveContourGrip(RfBarInstance obj, McBaseGrip grip, Vector3d offset)
        {
            var contourGrip = grip as McContourSmartGrip<RfBarInstance>;
            if (contourGrip == null)
                return;
            Polyline3d shape = obj.GetBaseShapeECSPolyline();
            if (!contourGrip.SmartMouseMove(obj, shape, offset))
                return;
            if (obj.SetBaseShape(shape))
                obj.DbEntity.Update();
        }
    }
}
