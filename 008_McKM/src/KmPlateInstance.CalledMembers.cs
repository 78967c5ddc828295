using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.Geometry;

namespace McKM
{
    // The plate's members that the property grid's KmProp, the 3D joints, the attachment axes and
    // the contour grips call: a property edit by its system name, the plate's attachment to
    // another object (KmObjectAttachment, as KmParametricObject keeps its own), and the move of a
    // grip on its outline or on a hole.
    public partial class KmPlateInstance
    {
        private KmObjectAttachment _kmObjectAttachment;

        /// <summary>Applies one property edit by its system name; false when it is refused or fails.</summary>
        public bool SetPropertyValue(string propName, object value, ref object extStoredVal)
        {
            try
            {
                return _SetPropertyValue(propName, value, ref extStoredVal);
            }
            catch
            {
                return false;
            }
        }

        public bool HasKmObjectAttachment => _kmObjectAttachment != null;

        /// <summary>The plate's attachment, made when it is first asked for (which marks the plate modified).</summary>
        public KmObjectAttachment KmObjectAttachment
        {
            get
            {
                if (_kmObjectAttachment == null)
                {
                    TryModify();
                    _kmObjectAttachment = new KmObjectAttachment(this);
                }
                return _kmObjectAttachment;
            }
        }

        /// <summary>Moves a grip of the outer contour (index -1) or of a hole as McContourSmartGrip tells.</summary>
        private void MoveContourGrip(KmPlateInstance plateInst, McBaseGrip grip, Vector3d offset)
        {
            var contourGrip = grip as McContourSmartGrip<KmPlateInstance>;
            if (contourGrip == null)
                return;
            Matrix3d ecs;
            plateInst.GetECS(out ecs);
            LocationLoops loop = plateInst.Loops_xy;
            int idx = contourGrip.IndexContour;
            // the contour is moved in world space, as its grips were made, and stored back in ECS
            Polyline3d contour = (idx < 0 ? loop.External : loop.Internal[idx]).Clone() as Polyline3d;
            contour.TransformBy(ecs);
            if (!contourGrip.SmartMouseMove(plateInst, contour, offset))
                return;
            contour.TransformBy(ecs.Inverse());
            if (idx < 0)
                plateInst.Loops_xy = new LocationLoops(contour, loop.Internal);
            else
            {
                loop.Internal[idx] = contour;
                plateInst.Loops_xy = new LocationLoops(loop.External, loop.Internal);
            }
            plateInst.UpdateAllInstances();
        }
    }
}
