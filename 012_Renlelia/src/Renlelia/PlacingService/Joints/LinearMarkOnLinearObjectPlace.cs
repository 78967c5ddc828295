/*
 * Lays a linear mark along one straight segment of a path host and claims room on that segment.
 * Solve picks a segment and subtracts the mark's length from the host's FreeSegmentsSpace, so
 * later marks on the same host see less room. It then links mark and host, sets the mark's end
 * points, text point and geometry parameters, and adds it to the document. IsValid is always false
 * and IsEnd always true.
 */
using Renlelia.PlacingService.Wrappers;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using System.Linq;

namespace Renlelia.PlacingService.Joints
{
    internal sealed class LinearMarkOnLinearObjectPlace : IJoint
    {
        public int Weight
        {
            get { return 100; }
        }

        public bool IsValid
        {
            get { return false; }
        }

        public bool IsHasSolution
        {
            get { return true; }
        }

        public bool IsEnd
        {
            get { return true; }
        }

        public LinearMarkWrapper Mark { get; private set; }
        public LinearObjectWrapper Host { get; private set; }

        public LinearMarkOnLinearObjectPlace(LinearMarkWrapper mark, LinearObjectWrapper host)
        {
            this.Mark = mark;
            this.Host = host;
        }

        public void Solve(double power)
        {


            LineSeg3d bestSegment = null;
            // индекс лучшего сегмента
            Polyline3d.SegmentDataOfPolyline sophp = (Host.Avatar.ID.GetObject() as Pelvira.DataServices.IPathEntity).GetEntityPath().Segments;
            // The length the mark needs is the length of its bounds' Direction1. Index i matches
            // FreeSegmentsSpace[i] because both are built from the same path's Segments.
            double d = Mark.BoundBlock.Direction1.Length;
            int index = -1;
            for (int i = 0; i < sophp.Count; i++)
            {
                LineSeg3d segment = sophp[i] as LineSeg3d;
                if (segment != null &&
                    segment.Length >= d &&
                    Host.FreeSegmentsSpace[i] >= d)
                {
                    bestSegment = segment;
                    index = i;
                    break;
                }
            }

            // The fallback ignores free space, so an entry can go negative. Example: segments of 5
            // and 12 and d = 8: the first mark fits segment 1 and leaves 4; a second mark of 8
            // fits nowhere, falls back to segment 1 and leaves -4.
            if (bestSegment == null)
            {
                // в случае если не находится подходящий сегмент, то ищется наиболее подходящий.
                for (int i = 0; i < sophp.Count; i++)
                {
                    LineSeg3d segment = sophp[i] as LineSeg3d;
                    if (segment != null)
                    {
                        if (bestSegment==null || bestSegment.Length < segment.Length)
                        {
                            index = i;
                            bestSegment = segment;
                        }
                    }
                }
            }

            // A path with no straight segments places nothing and claims no space.
            if (bestSegment != null)
            {
                this.Host.FreeSegmentsSpace[index] -= d;
                McNoteLinearMark m = Mark.Avatar.Cast<McNoteLinearMark>();
                Mark.Avatar.Entity.CheckObjectReference(Host.Avatar.ID);
                Host.Avatar.AddReactor(m.ID);
                m.FirstPnt = bestSegment.StartPoint;
                m.SecondPnt = bestSegment.EndPoint;

                Point3d dd = bestSegment.StartPoint;
                dd += (bestSegment.EndPoint - bestSegment.StartPoint) / 2;
                dd.Z = 0;
                m.PntText = dd;

                // Parameters are looked up at the segment ends projected to Z = 0; a null result
                // leaves the mark's current parameter as it was.
                McGeomParam mgp = Host.Avatar.GetParamAtPoint(new Point3d(bestSegment.StartPoint.X, bestSegment.StartPoint.Y, 0));
                if (mgp != null)
                    m.FirstGeomParam = mgp;
                mgp = Host.Avatar.GetParamAtPoint(new Point3d(bestSegment.EndPoint.X, bestSegment.EndPoint.Y, 0));
                if (mgp != null)
                    m.SecondGeomParam = mgp;
                McObjectManager.Add2Document(m.DbEntity);
                Host.Avatar.Update();
                Mark.update();
            }
        }

    }
}
