/*
 * Joint that places an annotation marker beside its host object and ties the marker's leader to
 * the host. Solve takes a point on the host near a corner of the host's bound block and flattens
 * it to Z = 0. It then offsets that point by a step scaled from the marker's scale, in one of
 * eight directions chosen by the index. The marker is added to the document and, when it is a note
 * position, its origin and leader are set. The joint reports a fixed weight of 101, always has a
 * solution and is an end joint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Renlelia.PlacingService.Wrappers;

namespace Renlelia.PlacingService.Joints
{
    public class AnnotationPlace : IJoint
    {
        private int index;
        /// <summary>
        /// Throws ArgumentNullException when host or mark is null; index is kept as given, any int,
        /// since Solve uses only its low three bits (for example, -1 gives 7).
        /// </summary>
        public AnnotationPlace(AnnotationWrapper mark, PObject host, int index)
        {
            if (host == null || mark == null)
                throw new ArgumentNullException();
            this.Host = host;
            this.Mark = mark;

            this.index = index;
            
        }

        public int Weight
        {
            get { return 101; }
        }

        public bool IsValid
        {
            get { return false; }
        }

        /// <summary>
        /// решение существует всегда
        /// </summary>
        public bool IsHasSolution
        {
            get { return true; }
        }
        /// <summary>
        /// завершающий соединитель
        /// </summary>
        public bool IsEnd
        {
            get { return true; }
        }
        /// <summary>
        /// маркер
        /// </summary>
        public AnnotationWrapper Mark { get; private set; }
        /// <summary>
        /// к этому объекту обьекту привязывается маркер
        /// </summary>
        public PObject Host { get; private set; }

        public void Solve(double power)
        {
            Point3d basePointMarker = calcPoint();
            basePointMarker.Z = 0;
            McEntity markerComponent = Mark.Avatar.Entity;

            // For example, index 9 gives 1 and index 8 gives 0.
            int lookPoint = this.index & 7; // 0..7

            Point3d basePoint = basePointMarker;

            // For example, scale 1 gives a step of 10.
            double step = markerComponent.DbEntity.Scale * 10.0;

            // Even values give diagonals (±0.5, ±0.5) and odd values give axis directions of
            // length 0.7071, so every offset has the same length; counterclockwise from 0 the
            // directions are up-right, up, up-left, left, down-left, down, down-right, right.
            Vector3d direction = new Vector3d(
                ((lookPoint & 1) == 0)? (0.5 * ((lookPoint==0) || (lookPoint==6)?1:-1)) : (0.7071067811865476 * ((lookPoint == 7) ? 1 : ((lookPoint == 3) ? -1 : 0))), //если lookPoint равен 0(0000b),6(0110b) тогда 1 или если lookPoint равен 2(0010b), 4(0100b) тогда -1
                ((lookPoint & 1) == 0) ? (0.5 * ((lookPoint == 0) || (lookPoint == 2) ? 1 : -1)) : (0.7071067811865476 * ((lookPoint == 1) ? 1 : ((lookPoint == 5) ? -1 : 0))), //если lookPoint равен 0(0000b),2(0010b), тогда 1, если lookPoint=4(0100b),6(0110b) тогда -1
                0
                );

            // For example, base (0,0), scale 1 and lookPoint 0 give an insert point of (5,5,0).
            Point3d insertPoint = basePoint + step * direction;

            markerComponent.CheckObjectReference(Host.Avatar.ID);
            McObjectManager.Add2Document(markerComponent.Cast<McDbObject>());
            McNotePosition notePosition = markerComponent.Cast<McNotePosition>();
            if (notePosition != null)
            {
                notePosition.Origin = insertPoint;
                // The exact parameter at the base point is preferred and the nearest one is the
                // fallback; the leader start is set to the base point even when neither is found.
                McGeomParam gparam = Host.Avatar.GetParamAtPoint(basePointMarker);
                if (gparam == null)
                    gparam = Host.Avatar.GetNearestParamAtPoint(basePointMarker);
                if (gparam != null)
                    notePosition.Leader.Childs[0].Companion = gparam;
                notePosition.Leader.Childs[0].Start = basePointMarker;
            }
            Mark.update();
        }

        /// <summary>
        /// Определяет базовую точку для маркера
        /// </summary>
        protected virtual Point3d calcPoint()
        {
            // Moves to the bound block corner reached by adding Direction1 when its X is positive
            // and Direction2 when its Y is positive, so base (0,0), Direction1 (10,0) and
            // Direction2 (0,4) give (10,4); the result is then snapped to the host's nearest
            // point.
            BoundBlock wbb = Host.BoundBlock;
            Point3d p = wbb.BasePoint;
            if (wbb.Direction1.X > 0.0)
                p += wbb.Direction1;
            if (wbb.Direction2.Y > 0.0)
                p += wbb.Direction2;
            Point3d p1 = Host.Avatar.GetNearestPoint(p);
            // When the nearest point comes back equal to the corner, the host entity's first Near
            // osnap point is used instead, if there is one.
            if (p1 == p)
            {
                List<Point3d> pts = new List<Point3d>();
                Host.Avatar.Entity.OnGetOsnapPoints(OsnapMode.Near, p, p, pts);
                if (pts.Count > 0)
                    p1 = pts[0];
            }
            return p1;
        }
    }
}
