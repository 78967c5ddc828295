/*
 * Works out where each annotation marker's leader point and text should go around or along a given
 * entity, returning one AnnotationPos per marker in marker order; none of these methods places a
 * marker. The round variants take a centre point (the centre of the first loop's external contour
 * for rooms, the bounding box centre otherwise) and rotate an offset vector once per marker to
 * build a ring. The line variants spread text points across the bounding box or between mirrored
 * samples of the outer contour, and the contour variant picks evenly spaced contour vertices. The
 * sized round variant does change the markers, since it moves each marker's text to the centre to
 * measure it. The line and contour variants return null on null or empty input, while the round
 * variants return an empty list when there are no markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Symbols;
using McBase = Pelvira.Geometry;
using McSymbols = Pelvira.Symbols;
using McDbServices = Pelvira.DatabaseServices;
using SellaTor = Pelvira.Architecture;

namespace Renlelia.McsObjectsMarking
{
    /// <summary>
    /// Класс со статическими функциями возвращающими позиции маркеров 
    /// с различными параметрами различных методов расстановок
    /// </summary>
    public static class McsGetMarkerPositionMethods
    {

        /// <summary>
        /// Расстановка символов по кругу
        /// </summary>
        /// <param name="objEntity"> объект вокруг которого расставляются символы </param>
        /// <param name="markers"> Массив символов </param>
        /// <returns></returns>
        public static List<AnnotationPos> GetRoundMarkersAlignment(McDbEntity objEntity, List<McAnnotation> markers)
        {
            // pi2 is simply the number 2: Math.PI * pi2 forms a full turn, and dividing by pi2
            // halves a slice.
            double pi2 = 2.0;

            // The entity is reopened by ID so its concrete type can be tested. A room's centre
            // comes from the bounding box of its first loop's external contour, which can differ
            // from the centre of the entity's own bounding box.
            var objDb = McObjectManager.GetObject(objEntity.ID);
            McBase.Point3d point;

            if (objDb is SellaTor.McRoom)
            {
                point = objDb.Cast<SellaTor.McRoom>().Loops[0].External.boundBlock().Center;
            }
            else
            {
                point = objEntity.BoundingBox.Center;
            }

            double sumAngl = 0;
            double tol = 0.67;
            var objRads = new double[markers.Count];

            // First pass: each marker is refreshed, its text is moved to the centre, and its size
            // is taken as its bounding box diagonal scaled by tol. sumAngl totals these sizes so
            // the turn can be shared out in proportion; for example, a 3 by 4 box gives 5, then
            // 3.35.
            for (int i = 0; i < markers.Count; i++)
            {
                markers[i].Cast<McDbEntity>().Update();
                markers[i].TextPosition = point;
                objRads[i] = Renlelia.McsObjectsMarking.McsMarkersPositionsBaseMethods.radiusCirclBy2DBoundBlock(markers[i].Cast<McDbEntity>().BoundingBox);
                objRads[i] = objRads[i] * tol;
                sumAngl += objRads[i];
            }

            var positions = new List<AnnotationPos>();
            var corrArr = new double[markers.Count];
            

            if (markers.Count > 0)
            {
                double maxRadius = 0.0;

                for (int i = 0; i < markers.Count; i++)
                {
                    // Each slice is a share of the full turn in proportion to marker size, so
                    // sizes 3 and 1 get slices of 3PI/2 and PI/2. Their half slices are 3PI/4
                    // (capped to PI/2) and PI/4, giving ring radii of 3 and about 1.41, so 3 is
                    // used.
                    corrArr[i] = (Math.PI * pi2 * objRads[i] / sumAngl);
                    // Ring radius at which a marker of radius r fits its slice: r / sin(slice/2),
                    // with the half slice capped at PI/2.
                    // A slice of PI/3 gives r / 0.5 = 2r. The largest value is used for all
                    // markers.
                    double currRadius = objRads[i] / Math.Sin(Math.Min(corrArr[i] / pi2, Math.PI / pi2));
                    if (currRadius > maxRadius)
                        maxRadius = currRadius;
                }

                double angl = 0;
                // The ring offset starts pointing along +Y. For each marker it is rotated about
                // the Z axis through the origin and then added to the centre.
                McBase.Vector3d offset = new McBase.Vector3d(0.0, maxRadius, 0.0);

                for (int i = 0; i < markers.Count; i++)
                {
                    var position = new AnnotationPos();

                    // Half a slice is added before the rotation and half after, so each marker
                    // sits in the middle of its slice. In the example above the two markers land
                    // at 3PI/4 and 7PI/4 from +Y.
                    angl += corrArr[i] / pi2;
                    McBase.Matrix3d matrix = McBase.Matrix3d.Rotation(angl, McBase.Vector3d.ZAxis, McBase.Point3d.Origin);
                    angl += corrArr[i] / pi2;
                    // TextPosition is still the centre set in the first pass, so this vector runs
                    // from the text bounds centre to the text position. Adding it to the ring
                    // point means that, if the bounds move with the text, their centre falls on
                    // the ring point.
                    McBase.Vector3d offsTxVec = markers[i].TextPosition - markers[i].TextBounds.Center;
                    position._connectTo = point + offset.TransformBy(matrix);
                    position._textPos = position._connectTo + offsTxVec;
                    positions.Add(position);
                }
            }

            return positions;
        }

        /// <summary>
        /// Расстановка символов по кругу по упрощённому алгоритму
        /// </summary>
        /// <param name="objEntity"> объект вокруг которого расставляются символы </param>
        /// <param name="markers"> Массив символов </param>
        /// <returns></returns>
        public static List<AnnotationPos> GetSimpleRoundMarkersAlignment(McDbEntity objEntity, List<McAnnotation> markers)
        {
            double pi2 = 2.0;

            var objDb = McObjectManager.GetObject(objEntity.ID);
            McBase.Point3d point;

            if (objDb is SellaTor.McRoom)
            {
                point = objDb.Cast<SellaTor.McRoom>().Loops[0].External.boundBlock().Center;
            }
            else
            {
                point = objEntity.BoundingBox.Center;
            }

            // The ring radius is a third of the entity's bounding box diagonal, whatever the
            // markers' sizes: a 6 by 8 box gives 10/3, about 3.33.
            double tol = Renlelia.McsObjectsMarking.McsMarkersPositionsBaseMethods.radiusCirclBy2DBoundBlock(objEntity.BoundingBox) / 3.0;
            var positions = new List<AnnotationPos>();
            // The step is a full turn divided by the marker count, not built from marker sizes, so
            // all markers are spaced equally.
            double corrFunc = (Math.PI * pi2 / markers.Count);

            if (markers.Count > 0)
            {

                double angl = 0;
                McBase.Vector3d offset = new McBase.Vector3d(0.0, tol, 0.0);

                for (int i = 0; i < markers.Count; i++)
                {
                    var position = new AnnotationPos();

                    // With four markers the step is PI/2, and the two half steps put the markers
                    // at PI/4, 3PI/4, 5PI/4 and 7PI/4 from the +Y offset.
                    angl += corrFunc / pi2;
                    McBase.Matrix3d matrix = McBase.Matrix3d.Rotation(angl, McBase.Vector3d.ZAxis, McBase.Point3d.Origin);
                    angl += corrFunc / pi2;
                    // Unlike the sized variant, this one does not move the markers first, so the
                    // vector uses each marker's current text offset.
                    McBase.Vector3d offsTxVec = markers[i].TextPosition - markers[i].TextBounds.Center;
                    position._connectTo = point + offset.TransformBy(matrix);
                    position._textPos = position._connectTo + offsTxVec;
                    positions.Add(position);
                }
            }

            return positions;
        }

        /// <summary>
        /// Расстановка символов по линии
        /// </summary>
        /// <param name="objDbEntity"> объект вокруг которого расставляются символы </param>
        /// <param name="markers"> Массив символов </param>
        /// <returns></returns>
        public static List<AnnotationPos> GetSimpleLineMarkersAlignment(McDbEntity objDbEntity, List<McAnnotation> markers)
        {
            // Returns null rather than an empty list when there is no entity or nothing to place.
            if (markers == null) return null;
            if (objDbEntity == null) return null;
            if (markers.Count == 0) return null;

            List<AnnotationPos> positions = new List<AnnotationPos>();

            McBase.BoundBlock objectBound = objDbEntity.BoundingBox;

            double centreZ = objectBound.Center.Z;

            // A single marker gets the box centre for both points, so the division by Count - 1
            // below is only reached with two or more markers.
            if (markers.Count == 1)
            {
                AnnotationPos position = new AnnotationPos();
                position._connectTo = objectBound.Center;
                position._textPos = objectBound.Center;
                positions.Add(position);
            }
            else if (objectBound.SizeByX > objectBound.SizeByY)
            {
                // Markers spread along the X side only when the box is strictly wider than tall,
                // so a square uses Y. Dividing by Count - 1 puts the first text at the minimum
                // edge and the last at the maximum: a width of 10 with 3 markers gives offsets 0,
                // 5 and 10, all on the centre line at the centre Z.
                double distance = objectBound.SizeByX / (markers.Count - 1);

                double minX = objectBound.GetMinimumPoint().X;

                double ordinat = objectBound.Center.Y;

                for (int i = 0; i < markers.Count; i++)
                {
                    AnnotationPos position = new AnnotationPos();
                    // Every leader point is the box centre; only the text points differ.
                    position._connectTo = objectBound.Center;
                    position._textPos = new McBase.Point3d(minX + (i * distance), ordinat, centreZ);
                    positions.Add(position);
                }
            }
            else
            {
                double distance = objectBound.SizeByY / (markers.Count - 1);

                double abscissa = objectBound.Center.X;

                double minY = objectBound.GetMinimumPoint().Y;

                for (int i = 0; i < markers.Count; i++)
                {
                    AnnotationPos position = new AnnotationPos();
                    position._connectTo = objectBound.Center;
                    position._textPos = new McBase.Point3d(abscissa, minY + (i * distance), centreZ);
                    positions.Add(position);
                }
            }

            return positions;
        }

        /// <summary>
        /// Расстановка символов по линии
        /// </summary>
        /// <param name="objDbEntity"> объект вокруг которого расставляются символы </param>
        /// <param name="markers"> Массив символов </param>
        /// <returns></returns>
        public static List<AnnotationPos> GetLineMarkersAlignment(McDbEntity objDbEntity, List<McAnnotation> markers)
        {
            if (markers == null) return null;
            if (objDbEntity == null) return null;
            if (markers.Count == 0) return null;

            List<AnnotationPos> positions = new List<AnnotationPos>();

            // The entity is exploded into geometry, its outer contour is built, and the contour is
            // sampled at twice the marker count. The loop reads points[i] and points[Count - 1 -
            // i], so it relies on the sampling yielding at least as many points as there are
            // markers.
            List<McBase.EntityGeometry> gemetries = objDbEntity.Explode();
            Pelvira.Services.ContourBuilder cntBulder = new Pelvira.Services.ContourBuilder();
            McBase.Polyline3d contour = cntBulder.GetOuterContour(gemetries);
            List<McBase.Point3d> points = new List<McBase.Point3d>();
            contour.GetSamplePoints(markers.Count * 2, ref points);

            for (int i = 0; i < markers.Count; i++)
            {
                AnnotationPos position = new AnnotationPos();
                position._connectTo = objDbEntity.BoundingBox.Center;
                // The text point is the midpoint of sample i and its mirror from the end of the
                // list, so the markers run along a line through the middle of the shape: (0,0) and
                // (10,4) give (5,2). Z is taken from sample i alone.
                position._textPos.X = points[i].X - ((points[i].X - points[points.Count - 1 - i].X) / 2.0);
                position._textPos.Y = points[i].Y - ((points[i].Y - points[points.Count - 1 - i].Y) / 2.0);
                position._textPos.Z = points[i].Z;
                positions.Add(position);
            }

            return positions;
        }

        /// <summary>
        /// Расстановка символов по контуру
        /// </summary>
        /// <param name="objDbEntity"> объект вокруг которого расставляются символы </param>
        /// <param name="markers"> Массив символов </param>
        /// <returns></returns>
        public static List<AnnotationPos> GetContourMarkersAlignment(McDbEntity objDbEntity, List<McAnnotation> markers)
        {
            if (markers == null) return null;
            if (objDbEntity == null) return null;
            if (markers.Count == 0) return null;

            List<AnnotationPos> positions = new List<AnnotationPos>();

            List<McBase.EntityGeometry> gemetries = objDbEntity.Explode();
            Pelvira.Services.ContourBuilder cntBulder = new Pelvira.Services.ContourBuilder();
            McBase.Polyline3d contour = cntBulder.GetOuterContour(gemetries);
            int parts = 1;

            // The contour needs strictly more vertices than there are markers, otherwise the
            // method returns null. parts is the integer step between chosen vertices: 10 vertices
            // and 3 markers give a step of 3 and vertices 0, 3 and 6. Because the vertex count
            // exceeds the marker count, the last index (n - 1) * parts always stays below Count.
            if (contour.Points.Count > markers.Count)
                parts = contour.Points.Count / markers.Count;
            else
                return null;

            int iteratorPoints = 0;

            for (int i = 0; i < markers.Count; i++)
            {
                AnnotationPos position = new AnnotationPos();
                // Leader points go to the entity's bounding box centre, while the text sits on a
                // contour vertex.
                position._connectTo = objDbEntity.BoundingBox.Center;
                position._textPos = contour.Points[iteratorPoints];
                positions.Add(position);
                iteratorPoints = iteratorPoints + parts;
            }

            return positions;
        }
    }
}
